// Stand-in for the Android platform: android.database (ICursor, a query's rows).
using Android.Runtime;

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        bool MoveToFirst();
        int GetInt(int columnIndex);
        void Close();
    }
}
