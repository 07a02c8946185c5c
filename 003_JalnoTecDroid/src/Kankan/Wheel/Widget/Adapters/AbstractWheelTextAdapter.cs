// The base of the app's wheel adapters: each gives its items' count and text.
using Android.Content;
using Java.Lang;

namespace JalnoTec.Droid.Kankan.Wheel.Widget.Adapters
{
    public abstract class AbstractWheelTextAdapter
    {
        protected Context context;

        protected AbstractWheelTextAdapter(Context context)
        {
            this.context = context;
        }

        public abstract int GetItemsCount();

        public abstract ICharSequence GetItemText(int index);
    }
}
