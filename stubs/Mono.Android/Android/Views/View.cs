// Stand-in for Android.Views of the Android host: views as plain objects, the layout inflater,
// touch events, the window and the display, as the app calls them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Layout XML becomes plain view objects: the inflater builds them, Apply reads their
    /// attributes, Layout sizes them from their layout parameters, and touches and clicks reach the
    /// app's handlers; nothing is drawn.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum FeedbackConstants { VirtualKey = 1, KeyboardTap = 3 }
    [Flags] public enum FeedbackFlags { None = 0, IgnoreViewSetting = 1, IgnoreGlobalSetting = 2 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
    [Flags] public enum WindowManagerFlags { KeepScreenOn = 128 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool ScrollbarFadingEnabled { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        public IBinder WindowToken => Window.Token;
        public int Width { get; private set; }
        public int Height { get; private set; }
        internal int BackgroundResource;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        internal bool HasClick => Click != null;

        internal bool PerformLongClick()
        {
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return LongClick != null && e.Handled;
        }

        // A listener that leaves Handled false passes the event on to OnTouchEvent.
        internal bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null)
            {
                var a = new TouchEventArgs(true, e);
                Touch(this, a);
                if (a.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnDraw(Canvas canvas) { }
        /// <summary>
        /// Invalidate does nothing and this code never calls OnDraw, while on Android it schedules
        /// a redraw that calls OnDraw.
        /// </summary>
        public void Invalidate() { }
        public bool PerformHapticFeedback(FeedbackConstants feedbackConstant, FeedbackFlags flags) => true;
        public void SetBackgroundResource(int resid) { BackgroundResource = resid; }
        public virtual void SetBackgroundColor(Color color) { }
        public void SetBackgroundDrawable(Drawable d) { }
        public void SetPadding(int left, int top, int right, int bottom) { }

        public bool RequestFocus()
        {
            DeviceHost.Current?.SetFocus(this);
            return true;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children)
                if (c.FindViewById(id) is View v) return v;
            return null;
        }

        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();

        // Android's layout pass as far as sizes go: a size in px, else the parent's size.
        internal virtual void Layout(int parentWidth, int parentHeight)
        {
            var lp = LayoutParameters;
            // wrap_content (-2) and match_parent (-1) both fail the > 0 test, so both take the
            // parent's size, unlike Android, which fits wrap_content to the content; e.g. a child
            // 300px wide and wrap_content high in a 1280x800 parent becomes 300x800.
            int w = lp != null && lp.Width > 0 ? lp.Width : parentWidth, h = lp != null && lp.Height > 0 ? lp.Height : parentHeight;
            if (w != Width || h != Height)
            {
                int ow = Width, oh = Height;
                Width = w; Height = h;
                OnSizeChanged(w, h, ow, oh);
            }
            foreach (var c in Children) c.Layout(w, h);
        }

        internal virtual void Apply(XElement e)
        {
            var id = Attr(e, "id");
            if (id != null) Id = ResourceTable.Id("Id", id.Substring(id.IndexOf('/') + 1));
            Tag = ResourceTable.Text(Attr(e, "tag"));
            Visibility = Attr(e, "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            Enabled = Attr(e, "enabled") != "false";
            LayoutParameters = new ViewGroup.LayoutParams(Size(Attr(e, "layout_width")), Size(Attr(e, "layout_height")));
        }

        internal static string Attr(XElement e, string name) => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);

        static int Size(string s)
        {
            if (s == null || s == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (s == "match_parent" || s == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            var unit = new string(s.SkipWhile(c => char.IsDigit(c) || c == '.').ToArray());
            var n = double.Parse(s.Substring(0, s.Length - unit.Length), CultureInfo.InvariantCulture);
            // Every unit but px, sp, pt, in and mm included, is scaled by the density as dp is,
            // while Android converts each unit by its own rule.
            return (int)(unit == "px" ? n : n * new DisplayMetrics().Density);
        }

        // One line of the device shell's screen: id name, type, text and state.
        internal virtual string Describe()
        {
            var s = (ResourceTable.Name("Id", Id) ?? "-") + " " + GetType().Name;
            if (Visibility != ViewStates.Visible) s += " " + Visibility.ToString().ToLowerInvariant();
            if (!Enabled) s += " disabled";
            return s;
        }

        internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void AddView(View child)
        {
            children.Add(child);
            child.Parent = this;
        }

        internal override IEnumerable<View> Children => children;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;
        internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        internal LayoutInflater(Context context) { this.context = context; }
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var v = Create(ResourceTable.Layout(resource));
            if (root == null || !attachToRoot) return v;
            root.AddView(v);
            return root;
        }

        // An element names a widget (Android.Widget, Android.Views, Android.Webkit) or a custom view
        // class by its full name; <include layout="@layout/x"/> brings in another layout.
        internal View Create(XElement e)
        {
            var name = e.Name.LocalName;
            if (name == "include")
                return Create(ResourceTable.Layout(ResourceTable.Id("Layout", View.Attr(e, "layout").Substring(8))));
            // A plain name missing from all three namespaces falls back to LinearLayout if the
            // element has children, else to View, where Android's inflater throws InflateException
            // for an unknown class.
            var type = name.Contains('.') ? FindType(name)
                : new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(n => typeof(View).Assembly.GetType(n + name)).FirstOrDefault(t => t != null)
                ?? (e.HasElements ? typeof(Widget.LinearLayout) : typeof(View));
            if (type == null || !typeof(View).IsAssignableFrom(type)) throw new InflateException("Binary XML file: error inflating class " + name);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var v = (View)(ctor != null ? ctor.Invoke(new object[] { context, new AttributeSet(e) }) : Activator.CreateInstance(type, context));
            v.Apply(e);
            foreach (var c in e.Elements())
                (v as ViewGroup ?? throw new InflateException(name + " can't hold child views")).AddView(Create(c));
            return v;
        }

        static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, true)).FirstOrDefault(t => t != null);

        sealed class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XElement e;
            public AttributeSet(XElement e) { this.e = e; }
            public string GetAttributeValue(string ns, string name) =>
                (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (ns == null || a.Name.NamespaceName == ns));
        }
    }

    public class InflateException : Exception { public InflateException(string message) : base(message) { } }

    public class Window : Java.Lang.Object
    {
        internal static readonly IBinder Token = new Binder();
        /// <summary>
        /// The flags are ignored, so KeepScreenOn has no effect here, while Android keeps the
        /// screen on while the window is visible.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags) { }
    }

    public interface IWindowManager { Display DefaultDisplay { get; } }

    public class Display : Java.Lang.Object
    {
        // The device is a landscape tablet; an activity that asks for portrait turns it a quarter.
        internal static int Rotation => DeviceHost.Current?.Activity?.RequestedOrientation == Content.PM.ScreenOrientation.Portrait ? 1 : 0;
        public int Orientation => Rotation;
    }
}
