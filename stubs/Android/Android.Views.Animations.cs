// Stand-in for the Android platform: android.view.animation (Animation, AnimationUtils). An animation
// ends on the main thread after its duration and then raises AnimationEnd.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Host;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        internal void Start() => Os.PostDelayed(() => AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this)), Duration);
    }

    public static class AnimationUtils
    {
        // The animation lasts as long as the longest part of the app's anim XML (offset plus duration).
        public static Animation LoadAnimation(Context context, int id)
        {
            var parts = XDocument.Load(AppResources.File(id)).Root.DescendantsAndSelf();
            return new Animation { Duration = parts.Max(e => Millis(e, "startOffset") + Millis(e, "duration")) };
        }

        static long Millis(XElement e, string name) => long.TryParse((string)e.Attribute(AppResources.AndroidNs + name), out var ms) ? ms : 0;
    }
}
