// Stand-in for the Android device itself: the UI thread and its queue, the launcher activity, what
// the device records (activities, broadcasts, sounds, toasts), and the device shell's commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Locations;
using Android.Provider;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public sealed class DeviceHost
    {
        public static DeviceHost Current { get; private set; }

        // Commands that other device stand-ins add (e.g. the card reader's plug, unplug, swipe):
        // given the rest of the line, they run on the UI thread and answer output or null.
        public static readonly Dictionary<string, Func<string, string>> ExtraCommands =
            new Dictionary<string, Func<string, string>>(StringComparer.OrdinalIgnoreCase);

        // The device's data folder: DEVICE_DATA, else ./device-data.
        public static string DataFolder
        {
            get
            {
                var d = Path.GetFullPath(System.Environment.GetEnvironmentVariable("DEVICE_DATA") ?? "device-data");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread ui;
        readonly TextWriter output;
        readonly List<Dialog> dialogs = new List<Dialog>();
        int busy;
        bool killed;
        View keyboard;

        public Activity Activity { get; private set; }
        public List<string> Events { get; } = new List<string>();
        public string NextPhoto { get; set; }
        public bool HasCamera { get; set; } = true; // a tester can take the camera away
        public bool Ended { get; private set; }
        internal View Focus { get; private set; }
        internal bool OnUiThread => Thread.CurrentThread == ui;

        DeviceHost(TextWriter output)
        {
            this.output = TextWriter.Synchronized(output ?? Console.Out);
            ui = new Thread(Loop) { IsBackground = true, Name = "UI thread" };
            ui.Start();
        }

        public static DeviceHost Start(Assembly app, IDictionary<string, string> extras = null, TextWriter output = null) =>
            Start(app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new ArgumentException("no [Activity(MainLauncher = true)] in " + app.GetName().Name), extras, output);

        // Creates the launcher activity with its intent (action MAIN and the extras) and calls its
        // OnCreate on the UI thread, then waits until the device is idle.
        public static DeviceHost Start(Type launcher, IDictionary<string, string> extras = null, TextWriter output = null)
        {
            Current?.Stop();
            // The device's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            ResourceTable.Load(launcher.Assembly);
            Context.NewProcess();
            HttpTracker.Start();
            var h = Current = new DeviceHost(output);
            h.Invoke(() =>
            {
                var a = (Activity)Activator.CreateInstance(launcher);
                var attr = launcher.GetCustomAttribute<ActivityAttribute>();
                a.Title = ResourceTable.Text(attr?.Label) ?? launcher.Name;
                a.RequestedOrientation = attr?.ScreenOrientation ?? Content.PM.ScreenOrientation.Unspecified;
                a.Intent = new Intent(Intent.ActionMain);
                foreach (var e in extras ?? new Dictionary<string, string>()) a.Intent.PutExtra(e.Key, e.Value);
                h.Activity = a;
                a.Create();
            });
            h.WaitIdle();
            return h;
        }

        public void Stop()
        {
            if (Current == this) Current = null;
            queue.CompleteAdding();
            if (!OnUiThread) ui.Join(2000);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (var a in queue.GetConsumingEnumerable())
            {
                try
                {
                    if (killed) continue;
                    Guard(a);
                    // Android lays views out only when a view asks for it. Here, every queued
                    // action is followed by a full layout pass over the activity and the open
                    // dialogs.
                    Guard(Layout);
                }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        // What the app throws on the UI thread is shown, as a crash would be, and the device goes on.
        void Guard(Action a)
        {
            try { a(); }
            catch (Killed) { }
            catch (Exception e) { Record("! " + Describe(e)); Console.Error.WriteLine(e); }
        }

        static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return e is Fail || e is FileNotFoundException ? e.Message : e.GetType().Name + ": " + e.Message;
        }

        // Android's layout pass: views get their sizes and lists their rows.
        void Layout()
        {
            var m = new Util.DisplayMetrics();
            Activity?.Content?.Layout(m.WidthPixels, m.HeightPixels);
            foreach (var d in OpenDialogs) d.View?.Layout(m.WidthPixels, m.HeightPixels);
        }

        internal void Post(Action a)
        {
            Interlocked.Increment(ref busy);
            try { queue.Add(a); }
            catch (InvalidOperationException) { Interlocked.Decrement(ref busy); }
        }

        internal void Busy(int n) => Interlocked.Add(ref busy, n);

        // Runs on the UI thread and waits for it; what it throws is thrown here.
        public void Invoke(Action a)
        {
            if (OnUiThread) { a(); return; }
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { a(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                if (!done.Wait(60000)) throw new TimeoutException("the UI thread did not answer");
            }
            error?.Throw();
        }

        // Idle: no UI work queued or running and no HTTP request in flight, for 150 ms on end.
        public bool WaitIdle(int timeoutMs = 20000)
        {
            var sw = Stopwatch.StartNew();
            long quiet = -1;
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                if (Volatile.Read(ref busy) > 0 || HttpTracker.InFlight > 0) quiet = -1;
                else if (quiet < 0) quiet = sw.ElapsedMilliseconds;
                else if (sw.ElapsedMilliseconds - quiet >= 150) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public static void Record(string line)
        {
            var h = Current;
            if (h == null) { Console.WriteLine(line); return; }
            lock (h.Events) h.Events.Add(line);
            h.output.WriteLine(line);
        }

        internal void CheckUiThread()
        {
            // Android throws CalledFromWrongThreadException with this message, but this stub
            // throws InvalidOperationException, so a catch for the Android type would not see it.
            if (!OnUiThread) throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
        }

        internal void SetFocus(View v) => Focus = v;
        internal void SetKeyboard(View v) => keyboard = v;

        internal void Dialogs(Dialog d, bool open)
        {
            lock (dialogs) { dialogs.Remove(d); if (open) dialogs.Add(d); }
        }

        List<Dialog> OpenDialogs { get { lock (dialogs) return dialogs.ToList(); } }

        internal void Finished(Activity a)
        {
            Record("[activity] finish " + a.LocalClassName);
            Ended = true;
        }

        internal void Kill(int pid)
        {
            // Android's Process.KillProcess ends the process at once. Here, only a pid matching
            // this process is honored, and it just marks the device ended. After that, the UI loop
            // drops every queued action, and a call from the UI thread unwinds through Killed,
            // which Guard swallows.
            if (pid != System.Environment.ProcessId) return;
            Record("[process] killed");
            Ended = killed = true;
            if (OnUiThread) throw new Killed();
        }

        sealed class Killed : Exception { }
        sealed class Fail : Exception { public Fail(string message) : base(message) { } }

        // The camera writes the picture the tester gave to the ExtraOutput file; with none it cancels.
        internal void StartForResult(Activity a, Intent intent, int requestCode)
        {
            Record("[activity] " + intent.Describe() + " request=" + requestCode);
            // Only a camera capture with a photo given and an ExtraOutput Uri succeeds. Every
            // other intent is answered Canceled with no data instead of starting an activity,
            // where Android would start the matching one or throw ActivityNotFoundException when
            // none exists.
            var result = Result.Canceled;
            Intent data = null;
            var photo = NextPhoto;
            if (intent.Action == MediaStore.ActionImageCapture && photo != null && intent.Extras.Get(MediaStore.ExtraOutput) is Net.Uri uri)
            {
                NextPhoto = null;
                File.Copy(photo, ContentResolver.FileOf(uri), true);
                result = Result.Ok;
                data = new Intent { Data = uri };
            }
            Post(() => a.ActivityResult(requestCode, result, data));
        }

        // One shell command; its output (if any) is returned, failures as "! message".
        public string Run(string commandLine)
        {
            var parts = (commandLine ?? "").Trim().Split(new[] { ' ', '\t' }, 2);
            string cmd = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (cmd)
                {
                    case "": return null;
                    case "wait": return WaitIdle() ? null : "! still busy";
                    case "quit": Stop(); return null;
                    case "photo":
                        if (!File.Exists(rest)) throw new FileNotFoundException("no file " + rest);
                        NextPhoto = Path.GetFullPath(rest);
                        return null;
                    case "gps":
                        var p = rest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        DeviceLocation.Set(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture));
                        return null;
                }
                if (Ended) return "! the app has ended";
                string result = null;
                Invoke(() => result = Execute(cmd, rest));
                WaitIdle();
                return result;
            }
            catch (Killed) { return null; }
            catch (Exception e) { return "! " + Describe(e); }
        }

        public string Screen()
        {
            string s = null;
            Invoke(() => s = Execute("screen", ""));
            return s;
        }

        string Execute(string cmd, string rest)
        {
            var args = rest.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            int need = cmd == "item" || cmd == "touch" ? 2 : cmd == "tap" || cmd == "longtap" || cmd == "type" ? 1 : 0;
            if (args.Length < need) throw new Fail("usage: " + cmd + (need == 1 ? " ID" : cmd == "item" ? " ID N" : " ID x,y ..."));
            switch (cmd)
            {
                case "screen":
                    Layout();
                    return string.Join(System.Environment.NewLine, ScreenLines());
                case "tap": Touchable(rest).PerformClick(); return null;
                case "longtap": Touchable(rest).PerformLongClick(); return null;
                case "type":
                    var t = Touchable(args[0]) as EditText ?? throw new Fail(args[0] + " is no text field");
                    Focus = t;
                    t.Text = args.Length > 1 ? args[1] : "";
                    return null;
                case "item":
                    var list = Touchable(args[0]) as AdapterView ?? throw new Fail(args[0] + " is no list");
                    int n = int.Parse(args[1]);
                    if (n < 0 || n >= list.Rows.Count) throw new Fail(args[0] + " has " + list.Rows.Count + " rows");
                    list.ClickItem(n);
                    return null;
                case "button":
                    if (!(OpenDialogs.LastOrDefault() is AlertDialog top && top.Click(rest))) throw new Fail("no dialog button " + rest);
                    return null;
                case "touch":
                    var v = Touchable(args[0]);
                    var pts = args[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(xy => xy.Split(','))
                        .Select(xy => (x: float.Parse(xy[0], CultureInfo.InvariantCulture), y: float.Parse(xy[1], CultureInfo.InvariantCulture))).ToList();
                    for (int i = 0; i < pts.Count; i++)
                        v.DispatchTouchEvent(new MotionEvent(i == 0 ? MotionEventActions.Down : MotionEventActions.Move, pts[i].x, pts[i].y));
                    v.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, pts[^1].x, pts[^1].y));
                    return null;
            }
            if (ExtraCommands.TryGetValue(cmd, out var extra)) return extra(rest);
            throw new Fail("unknown command " + cmd);
        }

        // A view by its Resource.Id name that a finger can reach: shown, enabled, and not behind a dialog.
        View Touchable(string name)
        {
            int id = ResourceTable.Id("Id", name);
            if (id == 0) throw new Fail("no id " + name);
            var top = OpenDialogs.LastOrDefault();
            var v = top != null ? top.View?.FindViewById(id) : Activity?.FindViewById(id);
            if (v == null) throw new Fail(top != null && Activity?.FindViewById(id) != null ? name + " is behind the open dialog" : "no view " + name + " on the screen");
            if (!v.Shown) throw new Fail(name + " is not visible");
            if (!v.Enabled) throw new Fail(name + " is disabled");
            return v;
        }

        IEnumerable<string> ScreenLines()
        {
            var lines = new List<string> { "title: " + Activity?.Title + (Ended ? " (ended)" : "") };
            if (keyboard != null) lines.Add("keyboard: " + (ResourceTable.Name("Id", keyboard.Id) ?? keyboard.GetType().Name));
            if (Activity?.Content != null) Dump(Activity.Content, "", lines);
            foreach (var d in OpenDialogs)
            {
                lines.AddRange(d.Describe());
                if (d.View != null) Dump(d.View, "  ", lines);
            }
            return lines;
        }

        // Views top to bottom; plain views and Android layouts without an id are left out, not their children.
        static void Dump(View v, string indent, List<string> lines, string prefix = "")
        {
            var t = v.GetType();
            if (prefix != "" || ResourceTable.Name("Id", v.Id) != null || (t != typeof(View) && !(v is ViewGroup && t.Namespace.StartsWith("Android."))))
            {
                lines.Add(indent + prefix + v.Describe());
                indent += "  ";
            }
            if (v.Visibility != ViewStates.Visible) return;
            foreach (var c in v.Children) Dump(c, indent, lines);
            if (v is AdapterView list)
                for (int i = 0; i < list.Rows.Count; i++) Dump(list.Rows[i], indent, lines, "#" + i + " ");
        }

        sealed class UiContext : SynchronizationContext
        {
            readonly DeviceHost host;
            public UiContext(DeviceHost host) { this.host = host; }
            public override void Post(SendOrPostCallback d, object state) => host.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => host.Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        // Counts HTTP requests in flight (HttpClient, and so RestSharp's HttpWebRequest) from the
        // events of "HttpHandlerDiagnosticListener".
        sealed class HttpTracker : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static int inFlight;
            static IDisposable subscription;
            internal static int InFlight => Volatile.Read(ref inFlight);

            internal static void Start()
            {
                lock (typeof(HttpTracker)) subscription ??= DiagnosticListener.AllListeners.Subscribe(new HttpTracker());
            }

            public void OnNext(DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this); }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
