// Stand-in for Android.Widget of the Android host: text, buttons, images, layouts, lists with their
// adapters, and toasts, as the app calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Widgets hold their text, images and rows as plain state that the device shell reads through
    /// Describe; setting text runs the watchers and events in a fixed order, and lists build their
    /// rows lazily from their adapter.
    /// </summary>
    public class TextView : View
    {
        string text = "";
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        // Setting the text tells the text watchers, as typing does.
        public string Text
        {
            get => text;
            set
            {
                var old = text;
                var e = new Editable(text = value ?? "");
                foreach (var w in watchers.ToList()) w.BeforeTextChanged(new Editable(old), 0, old.Length, text.Length);
                foreach (var w in watchers.ToList()) w.OnTextChanged(e, 0, old.Length, text.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(e, 0, old.Length, text.Length));
                foreach (var w in watchers.ToList()) w.AfterTextChanged(e);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(e));
            }
        }

        public Java.Lang.ICharSequence TextFormatted { get => new Editable(text); set => Text = value?.ToString(); }
        public string Hint { get; set; }
        public string Error { get; set; }
        public InputTypes InputType { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        /// <summary>
        /// SetTextSize, SetTextColor and SetShadowLayer ignore their arguments, so unlike Android
        /// the text's look never changes.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) { }
        public void SetTextColor(Color color) { }
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }

        internal override void Apply(XElement e)
        {
            base.Apply(e);
            text = ResourceTable.Text(Attr(e, "text")) ?? "";
            Hint = ResourceTable.Text(Attr(e, "hint"));
        }

        internal override string Describe()
        {
            var s = base.Describe() + " \"" + Text.Replace("\n", "\\n") + "\"";
            if (!string.IsNullOrEmpty(Hint)) s += " hint=\"" + Hint + "\"";
            if (Error != null) s += " error=\"" + Error + "\"";
            return s;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        Bitmap bitmap;
        int resource;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetImageResource(int resId) { resource = resId; bitmap = null; }
        public void SetImageBitmap(Bitmap bm) { bitmap = bm; resource = 0; }

        internal override string Describe() =>
            base.Describe() + (bitmap != null ? " bitmap=" + bitmap.Width + "x" + bitmap.Height
                : resource != 0 ? " image=" + ResourceTable.Name("Drawable", resource) : "");
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TableLayout : LinearLayout
    {
        public TableLayout(Context context) : base(context) { }
        public TableLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context) : base(context) { }
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    // A list asks its adapter for the rows in the layout pass after the adapter was set or changed.
    public class AdapterView : ViewGroup
    {
        BaseAdapter adapter;
        List<View> rows = new List<View>();
        bool dirty;
        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter?.Views.Remove(this);
                adapter = value;
                adapter?.Views.Add(this);
                rows = new List<View>();
                dirty = true;
            }
        }

        internal void DataSetChanged() => dirty = true;

        internal List<View> Rows
        {
            get
            {
                if (!dirty || adapter == null) return rows;
                dirty = false;
                var old = rows;
                rows = new List<View>();
                for (int i = 0; i < adapter.Count; i++)
                {
                    var r = adapter.GetView(i, i < old.Count ? old[i] : null, this);
                    r.Parent = this;
                    rows.Add(r);
                }
                return rows;
            }
        }

        internal override void Layout(int parentWidth, int parentHeight)
        {
            base.Layout(parentWidth, parentHeight);
            foreach (var r in Rows) r.Layout(Width, Height);
        }

        // Row n: the row view's own click where it has one, else the list's item click.
        internal void ClickItem(int n)
        {
            var r = Rows;
            if (r[n].HasClick) { if (r[n].Enabled) r[n].PerformClick(); return; }
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, r[n], n, adapter.GetItemId(n)));
        }

        internal override string Describe() => base.Describe() + " rows=" + Rows.Count;

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class AbsListView : AdapterView
    {
        public AbsListView(Context context) : base(context) { }
        public AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Does nothing, while Android clears the list's checked items.
        /// </summary>
        public void ClearChoices() { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int NumColumns { get; set; } = 1;
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal readonly List<AdapterView> Views = new List<AdapterView>();
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() { foreach (var v in Views.ToList()) v.DataSetChanged(); }
    }

    public abstract class ArrayAdapter<T> : BaseAdapter
    {
        /// <summary>
        /// textViewResourceId is ignored, and this class is abstract without Count or GetView,
        /// while Android's ArrayAdapter is concrete and builds its rows from that resource.
        /// </summary>
        protected ArrayAdapter(Context context, int textViewResourceId) { Context = context; }
        public Context Context { get; }
        /// <summary>
        /// Always null, unlike Android, which returns the item at the position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }
        /// <summary>
        /// The context and duration are ignored, and Show only records the text with a [toast]
        /// prefix, while Android shows the message on screen for a short or long time.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => DeviceHost.Record("[toast] " + text);
    }
}
