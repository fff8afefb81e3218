// Stand-in for the smaller parts of the Android host the app calls: Android.Text, Android.Util,
// Android.OS, Android.Net, Android.Telephony, Android.Provider, Android.Media, Android.Webkit,
// Android.Views.InputMethods, Android.Locations and Android.Resource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Java.Lang
{
    public interface ICharSequence { }
}

namespace Android
{
    public static class Resource
    {
        public static class Drawable { public const int IcDialogAlert = 17301543; }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, NumberVariationPassword = 16,
        TextVariationEmailAddress = 32, TextVariationPersonName = 96, TextVariationPassword = 128, TextFlagCapCharacters = 4096
    }

    public interface ISpanned : Java.Lang.ICharSequence { }
    public interface IEditable : ISpanned { }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    sealed class Editable : Java.Lang.Object, IEditable
    {
        readonly string text;
        public Editable(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            Text = text.ToString(); Start = start; BeforeCount = before; AfterCount = after;
        }
        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static class Html
    {
        // The text of the HTML: line breaks and paragraphs become new lines, other tags go.
        public static ISpanned FromHtml(string source) => new Editable(ToText(source));

        internal static string ToText(string html) =>
            WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Regex.Replace(html ?? "", @"\s+", " "),
                @"<\s*(br|/p|/div|/tr|/h\d)\b[^>]*>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "")).Trim();
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2 }

    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceName, string name);
    }

    // The device's screen: a 1280 x 800 tablet at 1.5 density.
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density = 1.5f, ScaledDensity = 1.5f;
        public int WidthPixels = 1280, HeightPixels = 800;
    }

    public static class Xml
    {
        public sealed class Encoding
        {
            readonly string name;
            Encoding(string name) { this.name = name; }
            public static readonly Encoding Utf8 = new Encoding("UTF-8");
            public override string ToString() => name;
        }
    }
}

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }
    sealed class Binder : Java.Lang.Object, IBinder { }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        internal void Put(string key, object value) { lock (map) map[key] = value; }
        internal object Get(string key) { lock (map) return map.TryGetValue(key, out var v) ? v : null; }
        public string GetString(string key) => Get(key) as string;
        public bool ContainsKey(string key) { lock (map) return map.ContainsKey(key); }
        public ICollection<string> KeySet() { lock (map) return map.Keys.ToList(); }
    }

    // The device's fixed identity.
    public static class Build
    {
        public static readonly string Manufacturer = "StandIn", Model = "Tablet 10";
        public static class VERSION { public static readonly string Release = "7.1.1"; }
    }

    public static class Environment
    {
        public const string MediaMounted = "mounted";
        /// <summary>
        /// Always reports storage as mounted.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var d = System.IO.Path.Combine(DeviceHost.DataFolder, "sdcard");
                System.IO.Directory.CreateDirectory(d);
                return new Java.IO.File(d);
            }
        }
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        public static void KillProcess(int pid) => DeviceHost.Current?.Kill(pid);
    }

    // DoInBackground runs on a pool thread, the other steps on the UI thread.
    public abstract class AsyncTask : Java.Lang.Object
    {
        protected virtual void OnPreExecute() { }
        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPostExecute(Java.Lang.Object result) { }
        protected virtual void OnProgressUpdate(params Java.Lang.Object[] values) { }
        protected void PublishProgress(params Java.Lang.Object[] values) => DeviceHost.Current.Post(() => OnProgressUpdate(values));

        /// <summary>
        /// Calling Execute again just runs the task again, where Android throws
        /// IllegalStateException. An exception in DoInBackground is only recorded and OnPostExecute
        /// is skipped. On Android the exception would crash the app.
        /// </summary>
        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            var host = DeviceHost.Current;
            OnPreExecute();
            host.Busy(+1);
            Task.Run(() =>
            {
                try { var r = DoInBackground(@params); host.Post(() => OnPostExecute(r)); }
                catch (Exception e) { DeviceHost.Record("! " + e.GetType().Name + ": " + e.Message); }
                finally { host.Busy(-1); }
            });
            return this;
        }
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, OS.IParcelable
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public static Uri FromFile(Java.IO.File file) => new StringUri(new System.Uri(System.IO.Path.GetFullPath(file.Path)).AbsoluteUri);
        /// <summary>
        /// Built through System.Uri, so a relative string such as "a/b" throws UriFormatException.
        /// Android's Uri returns the path for it.
        /// </summary>
        public string Path => System.Uri.UnescapeDataString(new System.Uri(ToString()).AbsolutePath);

        sealed class StringUri : Uri
        {
            readonly string s;
            public StringUri(string s) { this.s = s; }
            public override string ToString() => s;
        }
    }
}

namespace Android.Telephony
{
    public enum SimState { Unknown = 0, Absent = 1, Ready = 5 }

    // The device's SIM: no line number unless DEVICE_PHONE gives one.
    public class TelephonyManager : Java.Lang.Object
    {
        public string Line1Number => System.Environment.GetEnvironmentVariable("DEVICE_PHONE") ?? "";
        public SimState SimState => SimState.Ready;
        public string SimSerialNumber => "89014100000000000017";
        public string SubscriberId => "310410000000017";
        public string DeviceId => "356938035643809";
        public string NetworkOperatorName => "StandIn Mobile";
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE", ExtraOutput = "output";
        public static class Images
        {
            public static class Media
            {
                public static Net.Uri ExternalContentUri => Net.Uri.Parse("content://media/external/images/media");
                public static Net.Uri InternalContentUri => Net.Uri.Parse("content://media/internal/images/media");
            }
        }
    }

    public static class Settings
    {
        public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS";
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        readonly string name;
        MediaPlayer(string name) { this.name = name; }
        /// <summary>
        /// A player is always returned, even for an unknown id. Android's Create gives null when
        /// the sound cannot be loaded, and here Start only records the name.
        /// </summary>
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer(ResourceTable.Name("Raw", resid) ?? resid.ToString());
        public void Start() => DeviceHost.Record("[sound] " + name);
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public int DefaultFontSize { get; set; } = 16;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    // Keeps the address or HTML it was given; nothing is rendered.
    public class WebView : View
    {
        string html;
        public WebView(Context context) : base(context) { }
        public WebView(Context context, Util.IAttributeSet attrs) : base(context, attrs) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public void LoadUrl(string url) { Url = url; html = null; }
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl; html = data;
        }
        /// <summary>
        /// The client is dropped, so ShouldOverrideUrlLoading is never called.
        /// </summary>
        public void SetWebViewClient(WebViewClient client) { }
        public override void SetBackgroundColor(Graphics.Color color) { }

        internal override string Describe() => base.Describe() + (Url != null ? " url=" + Url : "") +
            (html != null ? " html=\"" + Text.Html.ToText(html).Replace("\n", "\\n") + "\"" : "");
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags) { DeviceHost.Current?.SetKeyboard(view); return true; }
        /// <summary>
        /// The window token and flags are ignored, and the keyboard is always hidden.
        /// </summary>
        public bool HideSoftInputFromWindow(OS.IBinder windowToken, HideSoftInputFlags flags) { DeviceHost.Current?.SetKeyboard(null); return true; }
        /// <summary>
        /// Always shows the keyboard for the focused view. Android hides it when it is already
        /// shown.
        /// </summary>
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => DeviceHost.Current?.SetKeyboard(DeviceHost.Current.Focus);
    }
}

namespace Android.Locations
{
    // The device's position, set by the device shell's gps command and read by the geolocator.
    public static class DeviceLocation
    {
        public static double Latitude { get; private set; }
        public static double Longitude { get; private set; }
        public static bool HasFix { get; private set; }
        public static void Set(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; HasFix = true; }
    }
}
