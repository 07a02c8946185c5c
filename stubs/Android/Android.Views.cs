// Stand-in for the Android platform: android.view (View, ViewGroup, ViewTreeObserver, Window,
// Display, key and touch events). The tree is real: ids, parents, children, clicks, touches, sizes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80
    }

    public enum LayerType
    {
        None,
        Software,
        Hardware
    }

    public enum Keycode
    {
        Back = 4
    }

    public enum KeyEventActions
    {
        Down,
        Up
    }

    public enum MotionEventActions
    {
        Down,
        Up,
        Move
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x00000080,
        ShowWhenLocked = 0x00080000,
        TurnScreenOn = 0x00200000,
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 0x02,
        AdjustResize = 0x10,
        AdjustPan = 0x20
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
    }

    public interface IMenu : IJavaObject
    {
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            // downTime, eventTime and metaState are dropped here, and only the action and the
            // coordinates are kept; Android's event carries all of them.
            return new MotionEvent { Action = action, x = x, y = y };
        }

        public MotionEventActions Action { get; private set; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public class View : Java.Lang.Object
    {
        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        ViewGroup.LayoutParams layoutParams;
        ViewStates visibility;
        ViewTreeObserver observer;

        public View(Context context)
        {
            Context = context;
        }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        // Click and Touch share the single listener slot, as in Xamarin: SetOn...Listener replaces them.
        class Handlers : Java.Lang.Object, IOnClickListener, IOnTouchListener
        {
            public EventHandler Click;
            public EventHandler<TouchEventArgs> Touch;

            public void OnClick(View v) => Click?.Invoke(v, EventArgs.Empty);

            public bool OnTouch(View v, MotionEvent e)
            {
                var args = new TouchEventArgs(true, e);
                Touch?.Invoke(v, args);
                return args.Handled;
            }
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public IViewParent Parent { get; internal set; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public Drawable Background { get; set; }
        public float Alpha { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public bool FocusableInTouchMode { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        public bool HorizontalScrollBarEnabled { get; set; } = true;
        public int ScrollY { get; private set; }
        /// <summary>
        /// This is always null here; on Android, a view attached to a window returns that window's
        /// token.
        /// </summary>
        public IBinder WindowToken => null;

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParams;
            // A null value is stored here; Android throws a NullPointerException for null layout
            // params.
            set { layoutParams = value; RequestLayout(); }
        }

        public ViewStates Visibility
        {
            get => visibility;
            set { visibility = value; RequestLayout(); }
        }

        public event EventHandler Click
        {
            add => Slot(ref clickListener).Click += value;
            remove => Slot(ref clickListener).Click -= value;
        }

        public event EventHandler<TouchEventArgs> Touch
        {
            add => Slot(ref touchListener).Touch += value;
            remove => Slot(ref touchListener).Touch -= value;
        }

        static Handlers Slot<T>(ref T listener) where T : class
        {
            if (!(listener is Handlers h))
            {
                h = new Handlers();
                listener = h as T;
            }
            return h;
        }

        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;

        public bool Post(Action action)
        {
            Os.Post(action);
            return true;
        }

        public bool PerformClick()
        {
            clickListener?.OnClick(this);
            return clickListener != null;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            return (touchListener != null && touchListener.OnTouch(this, e)) || OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (clickListener != null && e.Action == MotionEventActions.Up)
            {
                PerformClick();
            }
            return clickListener != null;
        }

        public View RootView => Parent is View p ? p.RootView : this;

        public ViewTreeObserver ViewTreeObserver => RootView.observer ??= new ViewTreeObserver();

        // Android lays the tree out on the main thread's next turn and then raises GlobalLayout.
        public void RequestLayout() => RootView.observer?.Schedule();

        internal void Attached(View root)
        {
            if (observer != null && root.observer != observer)
            {
                root.ViewTreeObserver.Merge(observer);
                observer = null;
            }
        }

        public int Width => Size(true);
        public int Height => Size(false);
        public int MeasuredWidth => Width;

        // Exact sizes come from the layout params; match_parent takes the parent's less margins, and
        // a root out of any window takes the screen's.
        internal virtual int Size(bool width)
        {
            var lp = layoutParams;
            int size = lp == null ? ViewGroup.LayoutParams.MatchParent : width ? lp.Width : lp.Height;
            // wrap_content gives 0 here, since no content is measured; Android sizes such a view
            // to its content.
            if (size >= 0 || size == ViewGroup.LayoutParams.WrapContent)
            {
                return Math.Max(size, 0);
            }
            if (!(Parent is View p))
            {
                return width ? Screen.Width : Screen.Height;
            }
            var m = lp as ViewGroup.MarginLayoutParams;
            int margins = m == null ? 0 : width ? m.LeftMargin + m.RightMargin : m.TopMargin + m.BottomMargin;
            return Math.Max(0, p.Size(width) - margins);
        }

        internal bool IsShown => visibility == ViewStates.Visible && (!(Parent is View p) || p.IsShown);

        /// <summary>
        /// This does nothing here, and MeasuredWidth simply returns Width; Android measures the
        /// view against these specs.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetBackgroundResource(int resId)
        {
            var bitmap = resId == 0 ? null : BitmapFactory.DecodeResource(Resources, resId);
            Background = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
        }

        /// <summary>
        /// Ignored here; Android stores the padding and lays the view out again.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        /// <summary>
        /// Ignored here; Android schedules the view to be drawn again.
        /// </summary>
        public void Invalidate()
        {
        }

        public void BringToFront() => (Parent as ViewGroup)?.BringChildToFront(this);

        /// <summary>
        /// This only waits out the animation's duration and raises AnimationEnd; Android also
        /// applies the animation to the view.
        /// </summary>
        public void StartAnimation(Animation animation) => animation.Start();

        /// <summary>
        /// Only the vertical offset is kept here, so a change of x alone raises nothing, and
        /// OnScrollChanged always gets 0 as the old x; Android tracks ScrollX as well.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
            int old = ScrollY;
            if (y != old)
            {
                ScrollY = y;
                OnScrollChanged(x, y, 0, old);
            }
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        public View FindViewById(int id) => Find(id);

        public T FindViewById<T>(int id) where T : View => (T)Find(id);

        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child)
        {
            if (child.Parent != null)
            {
                // This throws InvalidOperationException here, where Android throws
                // IllegalStateException with this message.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            children.Add(child);
            child.Parent = this;
            var root = RootView;
            Walk(child, v => v.Attached(root));
            RequestLayout();
        }

        static void Walk(View v, Action<View> action)
        {
            action(v);
            if (v is ViewGroup g)
            {
                g.children.ForEach(c => Walk(c, action));
            }
        }

        public void RemoveView(View view)
        {
            if (view != null && children.Remove(view))
            {
                view.Parent = null;
                RequestLayout();
            }
        }

        public void RemoveAllViews()
        {
            children.ForEach(c => c.Parent = null);
            children.Clear();
            RequestLayout();
        }

        public void BringChildToFront(View child)
        {
            if (children.Remove(child))
            {
                children.Add(child);
                RequestLayout();
            }
        }

        // Without geometry, every child covers its parent: the topmost visible one is touched first.
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                if (children[i].Visibility == ViewStates.Visible && children[i].DispatchTouchEvent(e))
                {
                    return true;
                }
            }
            return base.DispatchTouchEvent(e);
        }

        internal override View Find(int id)
        {
            var found = base.Find(id);
            for (int i = 0; found == null && i < children.Count; i++)
            {
                found = children[i].Find(id);
            }
            return found;
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        bool pending;

        public event EventHandler GlobalLayout;

        internal void Merge(ViewTreeObserver other)
        {
            GlobalLayout += other.GlobalLayout;
            other.GlobalLayout = null;
        }

        internal void Schedule()
        {
            if (GlobalLayout == null || pending)
            {
                return;
            }
            pending = true;
            Os.Post(() =>
            {
                pending = false;
                GlobalLayout?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
        }

        public void SetZOrderMediaOverlay(bool isMediaOverlay)
        {
        }

        public void SetZOrderOnTop(bool onTop)
        {
        }
    }

    // An activity's or dialog's window: the decor (the whole screen) holds the content frame, which
    // is the screen less the status bar, and less the keyboard while it is up and the window resizes.
    public class Window : Java.Lang.Object
    {
        readonly Frame content;
        Color statusBarColor;

        public Window(Context context)
        {
            Context = context;
            var decor = new Frame(context, null);
            content = new Frame(context, this);
            decor.AddView(content);
            DecorView = decor;
        }

        class Frame : Android.Widget.FrameLayout
        {
            readonly Window window;

            public Frame(Context context, Window window) : base(context)
            {
                this.window = window;
            }

            internal override int Size(bool width)
            {
                if (width)
                {
                    return Screen.Width;
                }
                if (window == null)
                {
                    return Screen.Height;
                }
                bool resize = (window.SoftInputMode & SoftInput.AdjustPan) == 0;
                return Screen.Height - Screen.StatusBarHeight - (resize && Screen.KeyboardShown ? Screen.KeyboardHeight : 0);
            }
        }

        public Context Context { get; }
        public View DecorView { get; }
        internal SoftInput SoftInputMode { get; private set; }

        public void SetContentView(View view)
        {
            content.RemoveAllViews();
            content.AddView(view);
            Screen.Open(this);
        }

        public View FindViewById(int id) => DecorView.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);

        public bool SuperDispatchTouchEvent(MotionEvent e) => DecorView.DispatchTouchEvent(e);

        public void SetSoftInputMode(SoftInput mode)
        {
            SoftInputMode = mode;
            DecorView.RequestLayout();
        }

        public void SetStatusBarColor(Color color)
        {
            if (color.ToArgb() != statusBarColor.ToArgb())
            {
                statusBarColor = color;
                Os.Show("Status bar colour " + color);
            }
        }

        /// <summary>
        /// Ignored here, and so is ClearFlags: no flag is stored or takes effect, while Android
        /// applies them to the window.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
        }

        /// <summary>
        /// This always returns true here, even after SetContentView; Android throws if a feature is
        /// requested once content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics) => Screen.Fill(outMetrics);
    }
}
