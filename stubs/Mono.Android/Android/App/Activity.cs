// Stand-in for Android.App of the Android host: the activity, its attribute, and the dialogs
// (AlertDialog, ProgressDialog) that the device shell tracks as open with their buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }
    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();
        internal View Content;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public Window Window { get; } = new Window();
        public IWindowManager WindowManager { get; } = new Manager();
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public string LocalClassName => GetType().Name;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual Dialog OnCreateDialog(int id) => null;
        internal void Create() => OnCreate(null);
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        // Replaces the whole screen with the layout that Resource.Layout names by this id.
        public void SetContentView(int layoutResID)
        {
            DeviceHost.Current?.CheckUiThread();
            var root = new FrameLayout(this);
            root.AddView(new LayoutInflater(this).Create(ResourceTable.Layout(layoutResID)));
            Content = root;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => Content?.FindViewById(id);

        // On the UI thread the action runs at once, else it is queued for it.
        public void RunOnUiThread(Action action)
        {
            var host = DeviceHost.Current;
            if (host == null || host.OnUiThread) action(); else host.Post(action);
        }

        public void Finish()
        {
            // Android runs the activity's pause and destroy callbacks and returns to the previous
            // screen. This stub calls neither: it only records the finish and marks the whole
            // device ended.
            DeviceHost.Current?.Finished(this);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => DeviceHost.Current.StartForResult(this, intent, requestCode);

        public void ShowDialog(int id)
        {
            // When OnCreateDialog gives null, this stub throws ArgumentException, while Android's
            // ShowDialog returns without showing anything.
            if (!managedDialogs.TryGetValue(id, out var d))
                managedDialogs[id] = d = OnCreateDialog(id) ?? throw new ArgumentException("no dialog with id " + id);
            d.Show();
        }

        public void DismissDialog(int id)
        {
            if (!managedDialogs.TryGetValue(id, out var d)) throw new ArgumentException("no dialog with id " + id + " was shown");
            d.Dismiss();
        }

        sealed class Manager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal string Title;
        public Dialog(Context context) { Context = context; }
        public Context Context { get; }
        public bool IsShowing { get; private set; }
        public void SetTitle(string title) { Title = title; }
        /// <summary>
        /// This stub ignores the flag. On Android, it decides whether the back key cancels the
        /// dialog.
        /// </summary>
        public void SetCancelable(bool flag) { }

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            DeviceHost.Current?.Dialogs(this, true);
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DeviceHost.Current?.Dialogs(this, false);
        }

        internal virtual View View => null;
        internal virtual IEnumerable<string> Describe() { yield return "dialog \"" + Title + "\""; }
    }

    public class AlertDialog : Dialog
    {
        internal string Message;
        View view;
        readonly SortedDictionary<int, (Button view, EventHandler<DialogClickEventArgs> handler)> buttons =
            new SortedDictionary<int, (Button, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) { Message = message; }
        public void SetView(View view) { this.view = view; }
        public void SetIcon(int iconId) { }
        public Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b.view : null;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) =>
            buttons[whichButton] = (new Button(Context) { Text = text }, handler);

        internal override View View => view;

        // A button tells its handler, then the dialog goes.
        internal bool Click(string text)
        {
            foreach (var b in buttons.Where(b => string.Equals(b.Value.view.Text, text, StringComparison.OrdinalIgnoreCase)))
            {
                b.Value.handler?.Invoke(this, new DialogClickEventArgs(b.Key));
                Dismiss();
                return true;
            }
            return false;
        }

        internal override IEnumerable<string> Describe()
        {
            yield return (this is ProgressDialog ? "progress" : "dialog") + " \"" + Title + "\"" +
                (Message != null ? " \"" + Message.Replace("\n", "\\n") + "\"" : "") + Extra;
            if (buttons.Count > 0) yield return "  buttons: " + string.Join(" ", buttons.Values.Select(b => "[" + b.view.Text + "]"));
        }

        internal virtual string Extra => "";

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;
            /// <summary>
            /// The builder wraps one dialog from the start. Every setter changes that dialog at
            /// once, Create and Show return the same object each time, and SetCancelable ignores
            /// its flag. Android's Builder makes a new dialog on each Create.
            /// </summary>
            public Builder(Context context) { d = new AlertDialog(context); }
            public Builder SetTitle(string title) { d.SetTitle(title); return this; }
            public Builder SetMessage(string message) { d.SetMessage(message); return this; }
            public Builder SetView(View view) { d.SetView(view); return this; }
            public Builder SetCancelable(bool cancelable) => this;
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { d.SetButton((int)DialogButtonType.Positive, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { d.SetButton((int)DialogButtonType.Negative, text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { d.SetButton((int)DialogButtonType.Neutral, text, handler); return this; }
            public AlertDialog Create() => d;

            public AlertDialog Show()
            {
                d.Show();
                return d;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        ProgressDialogStyle style;
        public ProgressDialog(Context context) : base(context) { }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public void SetProgressStyle(ProgressDialogStyle style) { this.style = style; }

        /// <summary>
        /// This stub ignores indeterminate and cancelable, while Android applies both to the dialog
        /// it shows.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate = false, bool cancelable = false)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.Show();
            return d;
        }

        internal override string Extra => style == ProgressDialogStyle.Horizontal ? " " + Progress + "/" + Max : "";
    }
}
