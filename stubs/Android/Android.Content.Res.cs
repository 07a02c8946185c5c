// Stand-in for the Android platform: android.content.res (Resources, Configuration), over the
// app's resources that Android.Host.AppResources reads.
using System;
using System.Globalization;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        // The screen's, as the window manager's display gives them.
        public DisplayMetrics DisplayMetrics
        {
            get
            {
                var metrics = new DisplayMetrics();
                Screen.Fill(metrics);
                return metrics;
            }
        }

        public Configuration Configuration { get; } = new Configuration();

        public virtual string GetString(int id) => AppResources.Value(id);

        public virtual Color GetColor(int id)
        {
            var hex = AppResources.Value(id).TrimStart('#');
            var argb = uint.Parse(hex.Length == 6 ? "FF" + hex : hex, NumberStyles.HexNumber);
            return new Color((int)argb);
        }

        /// <summary>
        /// Both dp and sp values are multiplied by Density here, so sp ignores
        /// Configuration.FontScale, unlike Android, which scales sp by the user's font size.
        /// </summary>
        public virtual int GetDimensionPixelSize(int id)
        {
            var value = AppResources.Value(id);
            var number = float.Parse(value.TrimEnd('a', 'd', 'i', 'p', 's', 'x'), CultureInfo.InvariantCulture);
            return (int)Math.Round(value.EndsWith("px") ? number : number * DisplayMetrics.Density);
        }

        // Framework names (package "android") aren't packaged here: 0, as for a missing name.
        public virtual int GetIdentifier(string name, string defType, string defPackage) =>
            defPackage == "android" ? 0 : AppResources.IdOf(defType, name);

        public virtual string GetResourcePackageName(int id) => (id >> 24) == 1 ? "android" : AppResources.PackageName;

        public virtual string GetResourceTypeName(int id) => AppResources.TypeOf(id);

        public virtual string GetResourceEntryName(int id) => AppResources.NameOf(id);

        public virtual Stream OpenRawResource(int id) => File.OpenRead(AppResources.File(id));

        /// <summary>
        /// Every resource is decoded as a bitmap file here, whereas Android also inflates XML
        /// drawables such as vectors and shapes.
        /// </summary>
        public virtual Drawable GetDrawable(int id)
        {
            using (var stream = OpenRawResource(id))
            {
                return new BitmapDrawable(this, BitmapFactory.DecodeStream(stream));
            }
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;

        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;

        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public override string ToString() => $"{{{FontScale.ToString(CultureInfo.InvariantCulture)} {ScreenLayout} {Orientation}}}";
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeNormal = 2
    }

    public enum Orientation
    {
        Portrait = 1
    }
}
