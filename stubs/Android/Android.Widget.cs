// Stand-in for the Android platform: android.widget (text views, buttons, images, the three layouts,
// progress bar, video view, toasts).
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Media;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short,
        Long
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public enum LayoutRules
    {
        Below = 3,
        AlignParentBottom = 12
    }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        public void Show() => Os.Show("Toast: " + text);
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => text;
            set => text = value ?? "";
        }

        public float TextSize { get; set; } = 14;
        public Typeface Typeface { get; set; }
        public Color ShadowColor { get; }

        public void SetText(int resId) => Text = Resources.GetString(resId);

        /// <summary>
        /// The colour is ignored here, whereas Android redraws the text in it.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the range is checked here and no cursor moves, whereas Android places the cursor at
        /// the index.
        /// </summary>
        public void SetSelection(int index)
        {
            if (index < 0 || index > Text.Length)
            {
                throw new IndexOutOfRangeException("setSelection " + index + " out of range");
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public enum ScaleType
        {
            FitXy,
            FitStart,
            FitCenter,
            FitEnd
        }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId)
        {
            var bitmap = resId == 0 ? null : BitmapFactory.DecodeResource(Resources, resId);
            Drawable = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
        }

        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Resources, bm);

        /// <summary>
        /// This method and SetScaleType ignore their arguments here, whereas Android uses them to
        /// size and place the image in the view.
        /// </summary>
        public void SetAdjustViewBounds(bool adjustViewBounds)
        {
        }

        public void SetScaleType(ScaleType scaleType)
        {
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context)
        {
        }

        public int Progress { get; set; }
        public bool Indeterminate { get; set; }
        public Drawable IndeterminateDrawable { get; } = new ColorDrawable(Color.Black);
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
            {
                Gravity = gravity;
            }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public bool AlignWithParent { get; set; }

            // A rule without a subject is true (-1), as in Android.
            public void AddRule(LayoutRules verb, int subject = -1) => rules[verb] = subject;
        }
    }

    // Plays the app's raw video resources: a resource id of 0 (no such video) fails as a real
    // player does; anything else is prepared and plays until stopped.
    public class VideoView : SurfaceView
    {
        MediaPlayer.IOnPreparedListener prepared;
        MediaPlayer.IOnErrorListener error;
        Android.Net.Uri uri;
        long started = -1;

        public VideoView(Context context) : base(context)
        {
        }

        public void SetOnPreparedListener(MediaPlayer.IOnPreparedListener l) => prepared = l;

        /// <summary>
        /// The listener is dropped, so completion is never reported here, whereas Android calls it
        /// when the video ends.
        /// </summary>
        public void SetOnCompletionListener(MediaPlayer.IOnCompletionListener l)
        {
        }

        public void SetOnErrorListener(MediaPlayer.IOnErrorListener l) => error = l;

        public void SetVideoURI(Android.Net.Uri uri)
        {
            this.uri = uri;
            bool missing = uri.ToString().EndsWith("/0");
            Os.Post(() =>
            {
                if (!missing)
                {
                    prepared?.OnPrepared(null);
                }
                else if (error == null || !error.OnError(null, (MediaError)1, 0))
                {
                    Os.Show("Video: can't play this video");
                }
            });
        }

        public bool IsPlaying => Interlocked.Read(ref started) >= 0;

        /// <summary>
        /// The position keeps growing with elapsed time here and never stops at the video's length
        /// as it does on Android.
        /// </summary>
        public int CurrentPosition => IsPlaying ? (int)(Environment.TickCount64 - Interlocked.Read(ref started)) : 0;

        public void Start()
        {
            Interlocked.Exchange(ref started, Environment.TickCount64);
            Os.Show("Video plays " + uri);
        }

        public void StopPlayback()
        {
            if (Interlocked.Exchange(ref started, -1) >= 0)
            {
                Os.Show("Video stops " + uri);
            }
        }
    }
}
