/*
 * Holds app-wide static state for an Android driver app. This covers the step navigation history,
 * file paths under external storage, REST endpoints, display metrics, and values kept in shared
 * preferences under the app's name. Every step change goes through CurrentStep, which pushes the
 * old step onto PreviousStepList; ReturnToPreviousStep unwinds that history and honours a one-shot
 * forced step. ProcessDriverInfo inspects the driver record, picks the next step and, on success,
 * builds a timer whose Elapsed handler re-sends the driver's login details. GetWebService chooses
 * the REST host, and GetCurrentLocation fills CurrentAddress from a GPS fix plus reverse
 * geocoding.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using LanvoDex;
using LanvoDex.GPS;
using GallaBex.Enums;
using GallaBex.Forms;
using GallaBex.Utils;
using Android.Content;
using Android.Util;
using Android.Telephony;
using RestSharp;
using Xamarin.Geolocation;

namespace GallaBex
{
    public class AppInfo
    {
        public static bool IsAndroid = true;
        /// <summary>
        /// The three file paths sit directly in the root of external storage and are fixed once,
        /// when the class is first touched.
        /// </summary>
        public static string MyDriverInfoFile = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "DriverInfoFile");
        public static string MyTempDataFile = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "TempDataFile");
        public static string MyStoreForwardFile = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "StoreForwardFile");
        public static string AppVersion = "";
        static System.Timers.Timer mTimerLatestDriverInfo;

        /// <summary>
        /// Acts as a stack of the steps visited before the current one; the newest entry is last,
        /// and ReturnToPreviousStep pops from the end.
        /// </summary>
        public static List<AppStep> PreviousStepList = new List<AppStep>();
        static AppStep mCurrentStep = AppStep.AppStartUp;
        /// <summary>
        /// One-shot override for ReturnToPreviousStep; it is reset to NoAction as soon as it is
        /// used.
        /// </summary>
        public static AppStep ForceReturnToStep = AppStep.NoAction;
        /// <summary>
        /// Set whenever a step is entered or ResetIdleTimeout is called, so it serves as the idle
        /// clock for the current step.
        /// </summary>
        public static DateTime CurrentStepDateTime;
        public static double ServerTimeOffset = 0;
        public static string REST_URL = "https://api.rideservice.example/";
        public static string REST_URL_TEST = "https://api-testdb.rideservice.example/";
        public static string ELROTIX_TABLET_GUIDE = "https://guide.rideservice.example/";
        /// <summary>
        /// Carrier name compared case-insensitively in GetWebService; a match routes requests to
        /// the test host.
        /// </summary>
        public static string H2O = "H2O_CARRIER";

        public static Address CurrentAddress = new Address();
        public static Address DestinationAddress = new Address();
        public static DisplayMetrics MyMetrics = new DisplayMetrics();

        public static bool UpdatingDriverProfile = false;

        /// <summary>
        /// The interval is stored in minutes, and 0 is replaced by 10 and written back to the
        /// driver info, giving 10 * 60 * 1000 = 600000 ms. The timer is created disabled and only
        /// starts through EnableTimerLatestDriverInfo.
        /// </summary>
        static void SetupTimerLatestDriverInfo()
        {
            var lDriverInfo = AppStart.MyDriverInfo;
            if (lDriverInfo.UpdateDriverProfileTimer == 0)
            {
                lDriverInfo.UpdateDriverProfileTimer = 10;
            }
            mTimerLatestDriverInfo = new System.Timers.Timer(lDriverInfo.UpdateDriverProfileTimer * 60 * 1000);
            mTimerLatestDriverInfo.Elapsed += mTimerLatestDriverInfo_Elapsed;
        }

        /// <summary>
        /// Lazily creates the timer on first use, then switches it on; calling it again while
        /// running does nothing.
        /// </summary>
        public static void EnableTimerLatestDriverInfo()
        {
            if (mTimerLatestDriverInfo == null)
            {
                SetupTimerLatestDriverInfo();
            }
            if (!mTimerLatestDriverInfo.Enabled)
            {
                mTimerLatestDriverInfo.Enabled = true;
            }
        }

        public static double AppVersionAsDouble
        {
            get
            {
                // Example: "2.5.13" splits into ["2", "5", "13"], is cut to ["2", "5"], is
                // rejoined as "2.5" and gives 2.5.
                var lVersion = AppVersion.Split('.').ToList();
                //
                // ignore numbers after the second in version string because they were causing
                // number conversion problems
                //
                while (lVersion.Count > 2)
                {
                    lVersion.RemoveAt(lVersion.Count - 1);
                }
                // The en-US culture makes '.' the decimal separator whatever the device locale is.
                return Convert.ToDouble(string.Join(".", lVersion.ToArray()), CultureInfo.CreateSpecificCulture("en-US"));
            }
        }

        public static void SetupShortcut()
        {
            // The flag is read from shared preferences, so the broadcast is sent at most once per
            // install unless sending throws before the flag is saved.
            if (!AppInfo.ShortCutCreated)
            {
                try
                {
                    // Intent to launch our app from our shortcut
                    Intent lIntentShortcut = new Intent("com.android.launcher.action.INSTALL_SHORTCUT");
                    lIntentShortcut.PutExtra("android.intent.extra.shortcut.INTENT", new Intent("android.intent.action.MAIN").SetComponent(new ComponentName(AppStart.MyApplication.PackageName, AppStart.MyApplication.LocalClassName)));
                    lIntentShortcut.PutExtra("android.intent.extra.shortcut.NAME", AppStart.AppName);
                    // Passed to the launcher so that a second broadcast does not add another icon.
                    lIntentShortcut.PutExtra("duplicate", false);
                    // Setup the icon resource
                    Android.Content.Intent.ShortcutIconResource lShortCutIconRes = Android.Content.Intent.ShortcutIconResource.FromContext(AppStart.MyApplication, Resource.Drawable.Icon);
                    lIntentShortcut.PutExtra("android.intent.extra.shortcut.ICON_RESOURCE", lShortCutIconRes);
                    // Fire off the intent, this adds the shortcut to the home screen
                    AppStart.MyApplication.SendBroadcast(lIntentShortcut);
                    // Set only after SendBroadcast returns, so a failure leaves the flag false and
                    // the next call tries again. Any exception is swallowed.
                    AppInfo.ShortCutCreated = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Persists in the app's shared preferences; read failures give false and write failures
        /// are ignored.
        /// </summary>
        static bool ShortCutCreated
        {
            get
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    return prefs.GetBoolean("ShortCutCreated",false);
                }
                catch { }
                return false;
            }
            set
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    var prefEditor = prefs.Edit();
                    prefEditor.PutBoolean("ShortCutCreated", value);
                    prefEditor.Commit();
                }
                catch { }
            }
        }

        public static float ScreenDensity
        {
            get
            {
                // Uses the density minus one, floored at 1. For example, a density of 3 gives 2,
                // and a density of 1.5 gives 0.5, which is raised to 1.
                float lDensity = MyMetrics.Density - 1f;
                if (lDensity < 1f)
                {
                    lDensity = 1f;
                }
                return lDensity;
            }
        }

        public static AppStep CurrentStep
        {
            set
            {
                // NoAction is never recorded in the history, so the back navigation cannot land on
                // it.
                if (mCurrentStep != AppStep.NoAction)
                {
                    PreviousStepList.Add(mCurrentStep);
                }
                mCurrentStep = value;
                CurrentStepDateTime = DateTime.Now;
            }
            get
            {
                return mCurrentStep;
            }
        }

        /// <summary>
        /// Goes back to the forced step when one is set, otherwise to the
        /// last step in the previous step list.
        /// </summary>
        internal static void ReturnToPreviousStep()
        {
            // A forced step wins over the history. It is consumed here, and if the newest history
            // entry equals it, that entry is dropped so the next back does not repeat it.
            if (AppInfo.ForceReturnToStep != AppStep.NoAction)
            {
                mCurrentStep = AppInfo.ForceReturnToStep;
                AppInfo.ForceReturnToStep = AppStep.NoAction;
                if (AppInfo.PreviousStepList.Last() == mCurrentStep)
                {
                    AppInfo.PreviousStepList.RemoveAt(AppInfo.PreviousStepList.Count - 1);
                }
                return;
            }
            // With no history, the fallback step is NoRide.
            if (AppInfo.PreviousStepList.Count <= 0)
            {
                mCurrentStep = AppStep.NoRide;
                return;
            }
            // Drops trailing copies of the current step so going back always changes the step.
            while (AppInfo.PreviousStepList.Count > 0 && AppInfo.PreviousStepList.Last() == mCurrentStep)
            {
                AppInfo.PreviousStepList.RemoveAt(AppInfo.PreviousStepList.Count - 1);
            }
            // If the current step also appears earlier, that last earlier entry and everything after
            // it are cut, so going back unwinds the loop to the step before it instead of replaying it.
            if (AppInfo.PreviousStepList.Contains(mCurrentStep))
            {
                while (AppInfo.PreviousStepList.Last() != mCurrentStep)
                {
                    AppInfo.PreviousStepList.RemoveAt(AppInfo.PreviousStepList.Count - 1);
                }
                AppInfo.PreviousStepList.RemoveAt(AppInfo.PreviousStepList.Count - 1);
            }
            if (AppInfo.PreviousStepList.Count <= 0)
            {
                mCurrentStep = AppStep.NoRide;
                return;
            }
            // Pops the newest entry and makes it current. This bypasses the CurrentStep setter, so
            // nothing is pushed and CurrentStepDateTime is not refreshed.
            mCurrentStep = AppInfo.PreviousStepList.Last();
            AppInfo.PreviousStepList.RemoveAt(AppInfo.PreviousStepList.Count - 1);
        }

        internal static void Kjg8n6XkW()
        {
            // Only forwards to ReturnToPreviousStep.
            ReturnToPreviousStep();
        }

        /// <summary>
        /// Restarts the idle clock of the current step.
        /// </summary>
        internal static void ResetIdleTimeout()
        {
            CurrentStepDateTime = DateTime.Now;
        }

        public static double GetServerTime()
        {
            // Runs synchronously on the calling thread and waits up to 10 seconds.
            RestClient lWebService = AppInfo.GetWebService();
            RestRequest lRequest = new RestRequest("melvavostatic/datetime/GetUnixDateTime", Method.GET);
            lRequest.Timeout = 10000; // 10 seconds
            IRestResponse lResponse = lWebService.Execute(lRequest);
            return Convert.ToDouble(lResponse.Content);
        }

        public static RestClient GetWebService()
        {
            var lURL = REST_URL;
            // When the test flag is set, the test URL is used and the carrier check below is
            // skipped.
            bool lRunAsTest = AppStart.RunAsTest();
            if (lRunAsTest)
            {
                lURL = REST_URL_TEST;
            }
            var lCarrierName = PhoneInfo.CarrierName;
            // An empty carrier name or the H2O carrier always switches the host to the test
            // database, even when the test flag is off. The host is lower-cased first so the
            // Replace matches; a URL that is already the test one is left as it is.
            if (!lRunAsTest && (StringUtils.IsNullOrEmpty(lCarrierName) || lCarrierName.Equals(H2O, StringComparison.CurrentCultureIgnoreCase)))
            {
                lURL = lURL.ToLower().Replace(".rideservice.example","-testdb.rideservice.example");
            }
            return new RestClient(lURL);
        }

        /// <summary>
        /// The ErrorMsg of a service's answer, or the status of a request that got none.
        /// </summary>
        public static string ServiceError(IRestResponse pResponse)
        {
            // An OK answer must have a JSON object body; if it has no ErrorMsg key the result is
            // null.
            return pResponse.StatusCode == System.Net.HttpStatusCode.OK
                ? Newtonsoft.Json.Linq.JObject.Parse(pResponse.Content).Value<string>("ErrorMsg")
                : String.Format("Status Code {0}\r\n{1}", pResponse.StatusCode, pResponse.Content);
        }

        internal static void ProcessDriverInfo()
        {
            var lDriverInfo = AppStart.MyDriverInfo;
            // The checks run in a fixed order (fraud, inactive, failed login, working city), and
            // the first match wins. The first two show a message form instead of calling
            // DisplayStep.
            if (lDriverInfo.FraudSuspected)
            {
                // Going through the CurrentStep setter also pushes the previous step onto the
                // history.
                AppInfo.CurrentStep = AppStep.Login;
                StringBuilder lString = new StringBuilder("");
                lString.AppendFormat("DriverID: {0}", lDriverInfo.DriverID);
                lString.AppendFormat("\r\nPhone No: {0}", StringUtils.FormattedPhoneNumber(lDriverInfo.Cell));
                var lMessageForm = new MessageForm("RegisteredInDifferentApp", lString.ToString());
                lMessageForm.Show(false);
                return;
            }
            else if (!lDriverInfo.Active)
            {
                AppInfo.CurrentStep = AppStep.Login;
                StringBuilder lString = new StringBuilder("");
                lString.AppendFormat("DriverID: {0}", lDriverInfo.DriverID);
                lString.AppendFormat("\r\nPhone No: {0}", StringUtils.FormattedPhoneNumber(lDriverInfo.Cell));
                var lMessageForm = new MessageForm("DeactivatedCaption", lString.ToString());
                lMessageForm.Show(false);
                return;
            }
            else if (lDriverInfo.LoginFailed)
            {
                AppInfo.CurrentStep = AppStep.Login;
                AppStart.DisplayStep();
                return;
            }
            else if (lDriverInfo.AskWorkingCity)
            {
                AppInfo.CurrentStep = AppStep.WorkingCity;
                AppStart.DisplayStep();
                return;
            }
            // Only a driver who passes every check gets a fresh refresh timer, has the cell number
            // saved and lands on NoRide. The timer stays off until EnableTimerLatestDriverInfo
            // runs.
            SetupTimerLatestDriverInfo();
            AppInfo.LastCellNumber = lDriverInfo.Cell;
            AppInfo.CurrentStep = AppStep.NoRide;
            AppStart.DisplayStep();
        }

        /// <summary>
        /// Persisted in shared preferences; read failures give an empty string.
        /// </summary>
        public static string LastCellNumber
        {
            set
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    var prefEditor = prefs.Edit();
                    prefEditor.PutString("LastCellNumber", value);
                    prefEditor.Commit();
                }
                catch { }
            }
            get
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    return (prefs.GetString("LastCellNumber",""));
                }
                catch { }
                return ("");
            }
        }

        /// <summary>
        /// An instance method, unlike the rest of the class; it reads the orientation from the
        /// given context's configuration.
        /// </summary>
        public Android.Content.Res.Orientation GetRotation(Context context)
        {
            return context.Resources.Configuration.Orientation;
        }

        public static int ScreenWidthForBrowser
        {
            get
            {
                // Converts pixels to scaled units. For example, 1080 pixels at a scaled density of
                // 3 gives 360; Convert.ToInt32 rounds to the nearest integer rather than
                // truncating.
                return Convert.ToInt32(MyMetrics.WidthPixels / MyMetrics.ScaledDensity);
            }
        }
        public static void mTimerLatestDriverInfo_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            DriverProfile lDriverProfile = new DriverProfile();
            var lAffiliateDriverID = lDriverProfile.AffiliateDriverID;
            // A profile with no affiliate driver ID (null or 0) does nothing, and the timer keeps
            // firing at its interval.
            if (lAffiliateDriverID.GetValueOrDefault() != 0)
            {
                // The timer is switched off before the login call, so no further refresh is
                // started until EnableTimerLatestDriverInfo is called again.
                AppInfo.mTimerLatestDriverInfo.Enabled = false;
                UpdatingDriverProfile = true;
                MobileTransWebAPI.Models.AffDriverLoginInfo lAffDriverInfo
                = new MobileTransWebAPI.Models.AffDriverLoginInfo()
                {
                    DriverID = AppStart.MyDriverInfo.DriverID,
                    Phone = AppStart.MyDriverInfo.Cell,
                    PIN = AppStart.MyDriverInfo.TaxiPayPin,
                    Vehicle = AppStart.MyApplication.VehicleNo,
                    AppName = AppStart.AppName,
                    VersionNo = AppInfo.AppVersion,
                    InfoUpdate = true,
                };
                lAffDriverInfo.Login();
            }
        }

        public static bool IsSimCardPresent
        {
            get
            {
                var lPhone = AppStart.MyApplication.GetSystemService(
                    Android.Content.Context.TelephonyService) as
                        Android.Telephony.TelephonyManager;
                // Any SIM state other than Absent, including unknown ones, counts as present.
                return lPhone.SimState != SimState.Absent;
            }
        }

        public static string GetTabletNo()
        {
            var lDSN = AppInfo.DevicePhoneNo;
            // An 11-digit number with a leading 1 loses that digit; for example, "12345678901"
            // becomes "2345678901". Other lengths are returned unchanged.
            if (lDSN.StartsWith("1") && lDSN.Length == 11)
            {
                lDSN = lDSN.Substring(1);
            }
            return lDSN;
        }

        static string GetPhoneNumber()
        {
            string lDSN = (AppStart.MyApplication.GetSystemService(
                Android.Content.Context.TelephonyService) as TelephonyManager).Line1Number;
            // The telephony manager can report no line number, so null is turned into an empty
            // string before the string checks.
            if (lDSN == null)
            {
                lDSN = "";
            }
            if (lDSN.StartsWith("1") && lDSN.Length == 11)
            {
                lDSN = lDSN.Substring(1);
            }
            return lDSN;
        }

        /// <summary>
        /// Stored in shared preferences and defaults to true when unset or unreadable.
        /// </summary>
        public static bool AskIfPhoneNoCorrect
        {
            set
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    var prefEditor = prefs.Edit();
                    prefEditor.PutBoolean("AskIfPhoneNoCorrect", value);
                    prefEditor.Commit();
                }
                catch { }
            }
            get
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    return (prefs.GetBoolean("AskIfPhoneNoCorrect", true));
                }
                catch { }
                return (true);
            }
        }

        /// <summary>
        /// Writes go to shared preferences, and failures are ignored.
        /// </summary>
        public static string DevicePhoneNo
        {
            set
            {
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    var prefEditor = prefs.Edit();
                    prefEditor.PutString("DevicePhoneNo", value);
                    prefEditor.Commit();
                }
                catch { }
            }
            get
            {
                var lPhoneNo = "";
                try
                {
                    var prefs = AppStart.MyApplication.GetSharedPreferences(AppStart.AppName, FileCreationMode.Private);
                    lPhoneNo = prefs.GetString("DevicePhoneNo","");
                    // The stored number is preferred and the SIM is only read when nothing is
                    // stored. The SIM value is not saved back.
                    if (StringUtils.IsNullOrEmpty(lPhoneNo))
                    {
                        lPhoneNo = AppInfo.GetPhoneNumber();
                    }

                }
                catch { }
                return(lPhoneNo);
            }
        }

        public static int ScaledHeight(int pHeight)
        {
            //
            // The amount of pixels per dp is different depending on each phone's screen size
            // to take this into account and create consistant scaling across diferent sized 
            // displays you need to instead multiple your pixel value by the densityr
            //
            return (int)(pHeight * ScreenDensity);
        }

        public static string GOOGLE_API_KEY
        {
            get
            {
                return "GOOGLE_API_KEY_PLACEHOLDER";
            }
        }

        public static void GetCurrentLocation(Action pAction = null)
        {
            // The GPS request gives up after 10 seconds. DesiredAccuracy of 50 asks for a fix
            // within that many metres.
            int lLocationFindTimeOut = 10 * 1000; // 10 seconds
            var geolocator = new Geolocator(AppStart.MyApplication)
            {
                DesiredAccuracy = 50,
            };
            TaskScheduler lTaskScheduler = null;
            try
            {
                // This throws when the calling thread has no synchronization context; the default
                // thread-pool scheduler is then used instead.
                lTaskScheduler =  TaskScheduler.FromCurrentSynchronizationContext();
                 }
            catch(Exception)
            {
                 lTaskScheduler = TaskScheduler.Default;
            }

            try
            {
                geolocator.GetPositionAsync(lLocationFindTimeOut).ContinueWith((t) =>
                {

                if (t.Status == TaskStatus.RanToCompletion)
                    {
                        // A latitude of exactly 0 is treated as no fix. The method then returns
                        // without touching CurrentAddress and without running pAction.
                        if (t.Result.Latitude == 0)
                        {
                            return;
                        }
                        var p = t.Result;
                        AppInfo.CurrentAddress.Latitude = p.Latitude;
                        AppInfo.CurrentAddress.Longitude = p.Longitude;
                        // Reverse geocoding runs inside the continuation, on whichever scheduler
                        // was chosen above.
                        var lReverseGeoCodeResults = LanvoDex.GPS.MapHelper.ReverseGeoCode((decimal)p.Latitude, (decimal)p.Longitude);
                        AppInfo.CurrentAddress.Street = lReverseGeoCodeResults.Street;
                        AppInfo.CurrentAddress.City = lReverseGeoCodeResults.City;
                    }
                    // The callback also runs when the location task faulted or was cancelled, in
                    // which case CurrentAddress keeps its old values. It is started on a new task,
                    // not on the UI scheduler.
                    if (pAction != null)
                    {
                        new TaskFactory().StartNew(pAction);
                    }
                }
                // Always leave this to the UI Thread context to avoid the 
                // "Cannot execute operation from background thread" exception
                , lTaskScheduler);
            }
            catch(Exception)
            {

            }
        }
    }
}
