using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using GallaBex.Enums;
using GallaBex.Forms;
using LanvoDex;
using MobileTransWebAPI.Controllers;
using NetRenvedexReaderDevice;
using Xunit;

namespace GallaBex.Tests
{
    // The ride service stand-in's built dll, run on a temp copy of its data; killed at dispose.
    public sealed class RideServer : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can kill the service and its child processes.
        /// </summary>
        readonly Process process;
        /// <summary>
        /// Url is the http base with a trailing slash, Https has none, and Data is the folder the
        /// service was given.
        /// </summary>
        public readonly string Url, Https, Data;
        /// <summary>
        /// Every stdout line, locked because the handler runs off the test thread; it is dumped
        /// into failure messages.
        /// </summary>
        public readonly List<string> Output = new List<string>();

        /// <summary>
        /// Walks up from the test binaries' folder until a folder holds GallaBex.slnx.
        /// </summary>
        public static string Root
        {
            get
            {
                var d = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(d.FullName, "GallaBex.slnx"))) d = d.Parent;
                return d.FullName;
            }
        }

        /// <summary>
        /// The data folder is created and filled from the given folder, or else from the service's
        /// own data; files already there are overwritten, so a reused folder gets fresh copies.
        /// </summary>
        public RideServer(string data, string from = null)
        {
            Data = data;
            Directory.CreateDirectory(data);
            foreach (var f in Directory.GetFiles(from ?? Path.Combine(Root, "stubs", "RideService", "data")))
                File.Copy(f, Path.Combine(data, Path.GetFileName(f)), true);
            // The same configuration as the tests (bin/<Configuration>/net10.0).
            var config = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            // The service must already be built in the same configuration as the tests; it is not
            // built here.
            var dll = Path.Combine(Root, "stubs", "RideService", "bin", config, "net10.0", "RideService.dll");
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            // Port 0 lets the OS pick free ports, so parallel runs don't collide; the real ports
            // are known only from the startup line.
            foreach (var a in new[] { dll, "--urls", "http://127.0.0.1:0;https://127.0.0.1:0", "--data", data }) psi.ArgumentList.Add(a);
            // Completed by the first startup line, or with null when stdout ends, so a service
            // that exits early fails at once instead of after the timeout.
            var first = new TaskCompletionSource<string>();
            process = new Process { StartInfo = psi };
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null || e.Data.StartsWith("RideService on ")) first.TrySetResult(e.Data);
                if (e.Data != null) lock (Output) Output.Add(e.Data);
            };
            process.Start();
            process.BeginOutputReadLine();
            // Waits up to 30 s; on timeout or early exit it throws with the collected stdout and
            // stderr.
            if (!first.Task.Wait(30000) || first.Task.Result == null) throw new InvalidOperationException("the ride service did not start: " + string.Join("\n", Output) + process.StandardError.ReadToEnd());
            // "RideService on http://127.0.0.1:PORT, https://127.0.0.1:PORT, data DIR"
            var urls = first.Task.Result.Split(' ').Select(u => u.TrimEnd(',')).ToList();
            Url = urls.First(u => u.StartsWith("http://")) + "/";
            Https = urls.First(u => u.StartsWith("https://"));
        }

        public void Dispose()
        {
            // Kill(true) ends the whole process tree; an InvalidOperationException is ignored so
            // Dispose still releases the process.
            try { process.Kill(true); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            process.Dispose();
        }
    }

    // The app on the host stand-in with its own device data folder (and, if asked, its own server).
    public sealed class Device : IDisposable
    {
        /// <summary>
        /// A fresh temporary folder per Device; it survives repeated Start calls, so saved app data
        /// carries over a restart.
        /// </summary>
        public readonly string Dir = Directory.CreateTempSubdirectory("gallabex-").FullName;
        public readonly RideServer Server;
        /// <summary>
        /// Replaced on each Start; the previous host is stopped first.
        /// </summary>
        public DeviceHost Host;

        /// <summary>
        /// Without a server, Start points every URL at a local address where no RideServer was
        /// started.
        /// </summary>
        public Device(bool server = true) { if (server) Server = new RideServer(Path.Combine(Dir, "service")); }

        /// <summary>
        /// May be called again on the same Device to restart the app on the same data folder.
        /// </summary>
        public Device Start()
        {
            Host?.Stop();
            // DEVICE_DATA is read on each use, but AppInfo keeps its file paths in static fields set
            // once per process, and the app's statics outlive a run: point and reset them here.
            System.Environment.SetEnvironmentVariable("DEVICE_DATA", Dir);
            // The three AppInfo files live under sdcard in the device folder.
            var sd = Directory.CreateDirectory(Path.Combine(Dir, "sdcard")).FullName;
            AppInfo.MyDriverInfoFile = Path.Combine(sd, "DriverInfoFile");
            AppInfo.MyTempDataFile = Path.Combine(sd, "TempDataFile");
            AppInfo.MyStoreForwardFile = Path.Combine(sd, "StoreForwardFile");
            AppStart.MyDriverInfo = new DriverInfo();
            // The last test's step and profile refresh timer must not reach this one.
            ((System.Timers.Timer)typeof(AppInfo).GetField("mTimerLatestDriverInfo", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Stop();
            AppInfo.CurrentStep = AppStep.NoAction;
            AppInfo.PreviousStepList.Clear();
            AppInfo.ForceReturnToStep = AppStep.NoAction;
            AppInfo.UpdatingDriverProfile = false;
            KeyPad.Value = "";
            CardReaderDevice.Reset();
            // Falls back to a local address when there is no server.
            var url = Server?.Url ?? "http://127.0.0.1:9/";
            // The device trusts the service's certificate for the update's HTTPS.
            if (Server != null) File.Copy(Path.Combine(Server.Data, "service.crt"), Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, "cacerts")).FullName, "service.crt"), true);
            Host = DeviceHost.Start(typeof(AppStart).Assembly, new Dictionary<string, string>
                { ["REST_URL"] = url, ["MAPS_URL"] = url, ["UPDATE_HOST"] = new Uri(Server?.Https ?? url).Authority, ["ADMIN_CODE"] = "0000" }, TextWriter.Null);
            return this;
        }

        // Runs shell commands (each must succeed) and answers the screen after them.
        public string Run(params string[] commands)
        {
            foreach (var c in commands)
            {
                // A reply starting with "!" marks a failed command and fails the test with it; a
                // null reply passes.
                var o = Host.Run(c);
                Assert.False(o != null && o.StartsWith("!"), c + " -> " + o);
            }
            return Host.Screen();
        }

        // Runs the commands, then waits (up to 10 s) for the screen to show the text, and asserts it.
        public string Sees(string text, params string[] commands)
        {
            // Polls every 50 ms for up to 10 s, then waits for the host to go idle and reads the
            // screen again, so the assertion sees a settled screen; on failure it also prints the
            // host events and server output.
            var s = Run(commands);
            for (var sw = Stopwatch.StartNew(); !s.Contains(text) && sw.ElapsedMilliseconds < 10000; s = Host.Screen())
                Thread.Sleep(50);
            Host.WaitIdle();
            s = Host.Screen();
            Assert.True(s.Contains(text), "expected " + text + " on:\n" + s + "\nEVENTS " + string.Join("\n", Host.Events) + "\nSERVER " + (Server == null ? "" : string.Join("\n", Server.Output)));
            return s;
        }

        /// <summary>
        /// Each digit becomes a tap on its button, e.g. "12" with "tap btnNext" runs "tap btn1",
        /// "tap btn2", "tap btnNext".
        /// </summary>
        public string Keys(string digits, string then = null)
        {
            var c = new List<string>();
            foreach (var d in digits) c.Add("tap btn" + d);
            if (then != null) c.Add(then);
            return Run(c.ToArray());
        }

        /// <summary>
        /// Matches the screen dump line of a message shown in the webview2 control.
        /// </summary>
        public static string Html(string text) => "webview2 WebView html=\"" + text + "\"";

        // Logs in from the login screen and waits for the text (the idle screen by default).
        public string Login(string cell = "2015550101", string pin = "1111", string expect = "lblDriver TextView")
        {
            // Passes through the login screen before typing phone and PIN.
            ToLogin();
            return Sees(expect, "type txtPhone " + cell, "type txtPIN " + pin, "tap btnSubmit");
        }

        // Tablet phone and vehicle already given, as after the first start.
        public string ToLogin()
        {
            // Sets what the first start would have asked for, then shows the Login step directly;
            // Run with no commands just returns the screen.
            Host.Invoke(() =>
            {
                AppInfo.DevicePhoneNo = "2015550199";
                // The chained assignment clears both flags, so no phone number confirmation is
                // asked.
                AppInfo.AskIfPhoneNoCorrect = PhoneInfo.AskIfPhoneNoIsCorrect = false;
                AppStart.MyApplication.VehicleNo = "12";
                AppInfo.CurrentStep = AppStep.Login;
                AppStart.DisplayStep();
            });
            return Run();
        }

        public void Dispose()
        {
            // Host first, then the server, then the folder; a folder still held open is left
            // behind instead of failing the test.
            Host?.Stop();
            Server?.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Puts these tests in the "CardReader" collection, whose tests xUnit runs one at a time.
    /// </summary>
    [Collection("CardReader")]
    public class AppTests
    {
        [Fact]
        public void FirstStartAsksTabletPhoneThenVehicleThenShowsLogin()
        {
            using var d = new Device().Start();
            Assert.Contains("title: Enter This Tablet's Phone Number", d.Run());
            Assert.Contains(Device.Html("Please enter this tablet's phone number."), d.Run("tap btnNext"));
            d.Run("tap imgOkButton");
            // Nine digits are rejected with the length message.
            Assert.Contains(Device.Html("The phone number must have 10 digits."), d.Keys("201555019", "tap btnNext"));
            d.Run("tap imgOkButton");
            Assert.Contains("title: Enter Vehicle Number", d.Keys("2015550199", "tap btnNext"));
            Assert.Contains(Device.Html("Please Enter Vehicle Number."), d.Run("tap btnNext"));
            d.Run("tap imgOkButton");
            Assert.Contains("lblTitle TextView \"Driver Login\"", d.Keys("12", "tap btnNext"));

            // The second Start reuses the device folder, so the saved phone and vehicle skip
            // straight to login.
            d.Start();
            Assert.Contains("lblTitle TextView \"Driver Login\"", d.Run());
        }

        [Fact]
        public void KeyPadAppendsDeletesStopsAtMaxAndFormatsByType()
        {
            using var d = new Device(false).Start();
            // The tablet phone pad: PhoneNo, 10 digits.
            Assert.Contains("lblPrice TextView \"$(201) 555-0199\"", d.Keys("20155501997"));
            Assert.Equal("2015550199", KeyPad.Value);
            Assert.Contains("lblPrice TextView \"$(201) 555-019\"", d.Run("tap btnDelete"));
            Assert.Equal("201555019", KeyPad.Value);

            // A Number pad with a maximum of 2 keeps "47" from "479"; the label shows "$" only
            // when the currency argument is false.
            foreach (var (currency, label) in new[] { (true, "\"47\""), (false, "\"$47\"") })
            {
                d.Host.Invoke(() => new KeyPad("Pad", KeyPadType.Number, 2, currency, "").Show());
                Assert.Contains("lblPrice TextView " + label, d.Keys("479"));
            }
        }

        [Fact]
        public void GetValueReadsHundredthsAndJunkAsZero()
        {
            // The value is read as hundredths: "2550" gives 25.50, and a value that is not a
            // number, such as "12a", gives 0.
            KeyPad.Value = "2550";
            Assert.Equal(25.50m, KeyPad.GetValue());
            KeyPad.Value = "12a";
            Assert.Equal(0m, KeyPad.GetValue());
        }

        /// <summary>
        /// Calls the private ReturnToPreviousStep through reflection.
        /// </summary>
        static void Back() => typeof(AppInfo).GetMethod("ReturnToPreviousStep", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

        /// <summary>
        /// Setting CurrentStep records history; the list is cleared after the first step so the
        /// history starts at steps[0].
        /// </summary>
        static void History(params AppStep[] steps)
        {
            AppInfo.ForceReturnToStep = AppStep.NoAction;
            AppInfo.CurrentStep = steps[0];
            AppInfo.PreviousStepList.Clear();
            foreach (var s in steps[1..]) AppInfo.CurrentStep = s;
        }

        [Fact]
        public void StepHistoryGoesBackCollapsingRepeatsHonouringForcedStepElseNoRide()
        {
            // Trace: Login, NoRide, Configuration, Configuration leaves Login, NoRide,
            // Configuration; going back skips the repeated Configuration, lands on NoRide and
            // leaves only Login.
            History(AppStep.Login, AppStep.NoRide, AppStep.Configuration, AppStep.Configuration);
            Assert.Equal(new[] { AppStep.Login, AppStep.NoRide, AppStep.Configuration }, AppInfo.PreviousStepList);
            Back();
            Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);
            Assert.Equal(new[] { AppStep.Login }, AppInfo.PreviousStepList);

            History(AppStep.Login, AppStep.NoRide, AppStep.Admin, AppStep.Configuration);
            // A forced step wins over the history: back goes to it, clears the force and leaves
            // the list as it was.
            AppInfo.ForceReturnToStep = AppStep.NoRide;
            Back();
            Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);
            Assert.Equal(AppStep.NoAction, AppInfo.ForceReturnToStep);
            Assert.Equal(new[] { AppStep.Login, AppStep.NoRide, AppStep.Admin }, AppInfo.PreviousStepList);

            // With no earlier step, back falls to NoRide.
            History(AppStep.Admin);
            Back();
            Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);
        }

        [Fact]
        public void WebServiceUsesTestHostForEmptyOrH2OCarrier()
        {
            using var d = new Device(false).Start();
            // These statics are shared with the other tests, so they are restored in finally.
            string url = AppInfo.REST_URL, testUrl = AppInfo.REST_URL_TEST, carrier = PhoneInfo.CarrierName;
            try
            {
                AppInfo.REST_URL = "https://api.rideservice.example/";
                // An empty carrier or "h2o_carrier" switches to the api-testdb host; any other
                // carrier keeps the REST_URL host.
                foreach (var (c, host) in new[] { ("", "api-testdb"), ("h2o_carrier", "api-testdb"), ("StandIn Mobile", "api") })
                {
                    PhoneInfo.CarrierName = c;
                    Assert.Equal(host + ".rideservice.example", AppInfo.GetWebService().BaseUrl.Host);
                }
                // Run as a test, the test host is kept as it is.
                AppInfo.REST_URL_TEST = "https://api-testdb.rideservice.example/";
                // The RunAsTest preference is saved in the device's data, so it is gone when the
                // Device is disposed.
                AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, Android.Content.FileCreationMode.Private).Edit().PutBoolean("RunAsTest", true).Commit();
                PhoneInfo.CarrierName = "";
                Assert.Equal("api-testdb.rideservice.example", AppInfo.GetWebService().BaseUrl.Host);
            }
            finally { AppInfo.REST_URL = url; AppInfo.REST_URL_TEST = testUrl; PhoneInfo.CarrierName = carrier; }
        }

        [Fact]
        public void KioskVoucherEntryRejectsNonAlphanumeric()
        {
            using var d = new Device(false).Start();
            // Jumps straight to the voucher step, skipping login.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.KioskVoucher; AppStart.DisplayStep(); });
            // The hyphen makes "AB-123" invalid, so the message is shown and the step does not
            // advance.
            Assert.Contains(Device.Html("Please enter a valid entry"), d.Run("type txtValue AB-123", "tap btnOk"));
            Assert.Equal(AppStep.KioskVoucher, AppInfo.CurrentStep);
        }
    }
}
