// Stand-in for Android.Content (Context, Intent, shared preferences, content resolver) and
// Android.Content.PM / Android.Content.Res of the Android host, as the app calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.OS;

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }
    [Flags] public enum ActivityFlags { NewTask = 0x10000000 }

    public abstract class Context : Java.Lang.Object
    {
        public const string TelephonyService = "phone", InputMethodService = "input_method",
            LayoutInflaterService = "layout_inflater";
        static readonly Dictionary<string, SharedPreferences> prefs = new Dictionary<string, SharedPreferences>();

        // A new start of the app is a new process: preferences are read again from their files.
        internal static void NewProcess() { lock (prefs) prefs.Clear(); }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case TelephonyService: return new Telephony.TelephonyManager();
                case InputMethodService: return new Views.InputMethods.InputMethodManager();
                case LayoutInflaterService: return new Views.LayoutInflater(this);
            }
            return null;
        }

        /// <summary>
        /// Any other service name, including ones Android provides such as location or
        /// connectivity, gives null in this stub. Each call also builds a new service object, where
        /// Android hands back the same one.
        /// </summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            var file = Path.Combine(DeviceHost.DataFolder, "shared_prefs", name + ".xml");
            lock (prefs)
            {
                if (!prefs.TryGetValue(file, out var p)) prefs[file] = p = new SharedPreferences(file);
                return p;
            }
        }

        public string GetString(int resId) => Res.Resources.Instance.GetString(resId);
        public Res.Resources Resources => Res.Resources.Instance;
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public string PackageName => PM.PackageManager.Manifest.Attribute("package")?.Value ?? "";
        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>
        /// Both methods only record the intent. Unlike Android, no activity starts and no receiver
        /// gets the broadcast.
        /// </summary>
        public virtual void StartActivity(Intent intent) => DeviceHost.Record("[activity] " + intent.Describe());
        public virtual void SendBroadcast(Intent intent) => DeviceHost.Record("[broadcast] " + intent.Describe());
    }

    public class ComponentName : Java.Lang.Object, IParcelable
    {
        readonly string pkg, cls;
        public ComponentName(string pkg, string cls) { this.pkg = pkg; this.cls = cls; }
        public override string ToString() => pkg + "/" + cls;
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            CategoryHome = "android.intent.category.HOME";
        readonly List<string> categories = new List<string>();
        ComponentName component;
        string type;
        ActivityFlags flags;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string key, string value) { Extras.Put(key, value); return this; }
        public Intent PutExtra(string key, bool value) { Extras.Put(key, value); return this; }
        public Intent PutExtra(string key, IParcelable value) { Extras.Put(key, value); return this; }
        public string GetStringExtra(string key) => Extras.GetString(key);
        public Intent SetComponent(ComponentName c) { component = c; return this; }
        /// <summary>
        /// Categories are kept in a list, so adding one twice lists it twice. Android keeps them as
        /// a set.
        /// </summary>
        public Intent AddCategory(string c) { categories.Add(c); return this; }
        public Intent SetFlags(ActivityFlags f) { flags = f; return this; }
        public Intent SetDataAndType(Net.Uri data, string mimeType) { Data = data; type = mimeType; return this; }

        internal string Describe()
        {
            var s = (Action ?? "") + (Data != null ? " " + Data : "") + (type != null ? " " + type : "")
                + (component != null ? " component=" + component : "");
            foreach (var c in categories) s += " category=" + c;
            if (flags != 0) s += " flags=" + flags;
            foreach (var k in Extras.KeySet()) s += " " + k + "=" + Describe(Extras.Get(k));
            return s;
        }
        static string Describe(object v) => v is Intent i ? "{" + i.Describe() + "}" : Convert.ToString(v);

        public sealed class ShortcutIconResource : Java.Lang.Object, IParcelable
        {
            readonly string name;
            ShortcutIconResource(string name) { this.name = name; }
            /// <summary>
            /// An id with no drawable name still gives a name ending in "drawable/" here. Android's
            /// resource name lookup throws for an unknown id.
            /// </summary>
            public static ShortcutIconResource FromContext(Context context, int resourceId) =>
                new ShortcutIconResource(context.PackageName + ":drawable/" + Res.ResourceTable.Name("Drawable", resourceId));
            public override string ToString() => name;
        }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    // Kept as Android keeps them: one XML map per name in the data folder's shared_prefs.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public SharedPreferences(string file)
        {
            this.file = file;
            if (!File.Exists(file)) return;
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                string k = (string)e.Attribute("name"), v = (string)e.Attribute("value");
                values[k] = e.Name.LocalName == "boolean" ? bool.Parse(v) : (object)e.Value;
            }
        }

        /// <summary>
        /// A key stored with another type gives the default here. Android throws a
        /// ClassCastException instead.
        /// </summary>
        T Get<T>(string key, T def) { lock (values) return values.TryGetValue(key, out var v) && v is T t ? t : def; }
        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            public Editor(SharedPreferences owner) { this.owner = owner; }
            ISharedPreferencesEditor Put(string k, object v) { changes[k] = v; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            /// <summary>
            /// Always gives true, and a failed write throws. In Android, commit gives false when
            /// the write fails. The changes are also kept after a commit, so a second Commit
            /// applies them again. Android clears them once they are committed.
            /// </summary>
            public bool Commit()
            {
                var map = owner.values;
                lock (map)
                {
                    foreach (var c in changes)
                        if (c.Value == null) map.Remove(c.Key); else map[c.Key] = c.Value;
                    var root = new XElement("map", map.Select(p => p.Value is bool b
                        ? new XElement("boolean", new XAttribute("name", p.Key), new XAttribute("value", b ? "true" : "false"))
                        : new XElement("string", new XAttribute("name", p.Key), p.Value)));
                    Directory.CreateDirectory(Path.GetDirectoryName(owner.file));
                    root.Save(owner.file);
                }
                return true;
            }
        }
    }

    public class ContentValues : Java.Lang.Object { }

    // content:// URIs of the media store are files in the data folder's media directory.
    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// The values are ignored. Each insert creates an empty numbered .jpg file.
        /// </summary>
        public Net.Uri Insert(Net.Uri url, ContentValues values)
        {
            var dir = Path.Combine(DeviceHost.DataFolder, "media");
            Directory.CreateDirectory(dir);
            int n = 1;
            lock (this)
            {
                while (File.Exists(Path.Combine(dir, n + ".jpg"))) n++;
                File.WriteAllBytes(Path.Combine(dir, n + ".jpg"), new byte[0]);
            }
            return Net.Uri.Parse(url + "/" + n);
        }

        public Stream OpenInputStream(Net.Uri uri) => File.OpenRead(FileOf(uri));

        internal static string FileOf(Net.Uri uri)
        {
            var s = uri.ToString();
            if (s.StartsWith("file://")) return uri.Path;
            // Only the last path segment picks the file. Internal and external media URIs with the
            // same number therefore open the same file.
            if (s.StartsWith("content://media/")) return Path.Combine(DeviceHost.DataFolder, "media", s.Substring(s.LastIndexOf('/') + 1) + ".jpg");
            throw new FileNotFoundException("No content provider for " + s);
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags] public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128, ScreenSize = 1024 }
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName;
        public int VersionCode;
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        // The app's Properties/AndroidManifest.xml as copied beside the app.
        internal static XElement Manifest
        {
            get
            {
                foreach (var p in new[] { "Properties/AndroidManifest.xml", "AndroidManifest.xml" })
                {
                    var f = Path.Combine(Res.ResourceTable.BaseFolder, p);
                    if (File.Exists(f)) return XDocument.Load(f).Root;
                }
                return new XElement("manifest");
            }
        }

        /// <summary>
        /// Only the camera can be reported. Every other feature gives false, whatever the device.
        /// </summary>
        public bool HasSystemFeature(string name) => name == FeatureCamera && DeviceHost.Current?.HasCamera != false;

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Manifest;
            // Only the app's own package is known. Any other package name throws, and the flags
            // are ignored.
            if ((string)m.Attribute("package") != packageName) throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                VersionName = (string)m.Attribute(android + "versionName"),
                VersionCode = int.TryParse((string)m.Attribute(android + "versionCode"), out var c) ? c : 0
            };
        }

        public class NameNotFoundException : Exception { public NameNotFoundException(string name) : base(name) { } }
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation => Views.Display.Rotation == 1 ? Orientation.Portrait : Orientation.Landscape;
    }

    public partial class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        public string GetString(int id) => ResourceTable.String(id);
        public Configuration Configuration { get; } = new Configuration();
    }
}
