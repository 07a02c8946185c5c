// Stand-in for the Android platform: androidx.core.content (ContextCompat, FileProvider) and
// androidx.core.content.res (imported by the app).
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }

    // Shares any file as content://<authority>/root/<absolute path> (a "root-path").
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.Parse("content://" + authority + "/root" + string.Join("/", file.AbsolutePath.Split('/').Select(System.Uri.EscapeDataString)));
    }
}

namespace AndroidX.Core.Content.Resources
{
    public class ResourcesCompat : Java.Lang.Object
    {
    }
}
