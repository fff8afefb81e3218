/*
 * Hosts every screen of the app on one landscape activity and keeps the state those screens share
 * in static fields: the driver, the charge in progress, its result, the reader controller and the
 * bad-swipe count. OnCreate reads server and map addresses from the launching intent, fills the
 * phone and version details, measures the server clock offset, reloads the saved driver from its
 * JSON file and then shows the login step. Screens move on through DisplayStep and ProcessStep,
 * which both hand off to DriverProcess. Small helpers wrap the preferences store, the JSON files,
 * the single wait dialog, the keyboard and alerts. Each reader callback that touches the screen
 * posts its work with RunOnUiThread and acts only while the swipe step is current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Telephony;
using Android.Views.InputMethods;
using Android.Widget;
using GallaBex.Enums;
using GallaBex.Forms;
using GallaBex.Utils;
using LanvoDex;
using LanvoDex.Cryptography;
using MobileTransWebAPI.Controllers;
using MobileTransWebAPI.Models;
using Net.Renvedex.Reader;
using Newtonsoft.Json;

namespace GallaBex
{
    /// <summary>
    /// The app's one activity: every screen draws itself on it. It keeps the driver, the charge
    /// and the card reader, and listens to the reader.
    /// </summary>
    [Activity(Label = "GallaBex", MainLauncher = true, ScreenOrientation = ScreenOrientation.Landscape)]
    public class AppStart : Activity, ReaderController.IReaderStateChangedListener
    {
        public const string AppName = "GallaBex";
        /// <summary>
        /// Set at the start of OnCreate. Preferences, the dialog helpers and the keyboard helpers
        /// all go through it, so none of them can run before OnCreate has started.
        /// </summary>
        public static AppStart MyApplication;
        public static DriverInfo MyDriverInfo = new DriverInfo();
        /// <summary>
        /// Built here from the default driver, then rebuilt in OnCreate once the saved driver has
        /// been loaded, so the charge is built from that loaded driver.
        /// </summary>
        public static ChargeInfo ChargeInfo = new ChargeInfo(MyDriverInfo);
        public static ChargeResult ChargeResult = new ChargeResult();
        public static DriverProfile NewDriverProfile;
        public static ReaderController RenveDexReaderController;
        /// <summary>
        /// OnDecodeError raises this count, and a good swipe in OnDecodeCompleted resets it to
        /// zero.
        /// </summary>
        public static int BadSwipeCount;
        public static DateTime LastPayCardFundedTime;
        public static bool LostConnection;
        /// <summary>
        /// Stays true until OnCreate has shown the first step.
        /// </summary>
        public static bool IsAppStartingUp = true;
        public static Activity MySplashScreen;
        public static Bitmap MyBitmap;
        public static string CameraImageUri;
        public ProgressDialog MyProgressDialog;
        /// <summary>
        /// The one wait dialog, or null when none is showing. ShowPleaseWait and HidePleaseWait
        /// keep at most one open at a time.
        /// </summary>
        static ProgressDialog mPleaseWait;

        /// <summary>
        /// The reader's key for the card tracks it encrypts.
        /// </summary>
        const string ReaderKey = "0123456789ABCDEFFEDCBA9876543210";
        const int CameraRequestCode = 100;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            MyApplication = this;
            // When the intent carries a REST address, it replaces both the live and the test
            // address. A null or empty extra leaves both as they are.
            string lRestUrl = Intent.GetStringExtra("REST_URL");
            if (!StringUtils.IsNullOrEmpty(lRestUrl))
            {
                AppInfo.REST_URL = lRestUrl;
                AppInfo.REST_URL_TEST = lRestUrl;
            }
            // The ?? keeps the current map address and update host when the intent has no such
            // extra.
            LanvoDex.GPS.MapHelper.BaseUrl = Intent.GetStringExtra("MAPS_URL") ?? LanvoDex.GPS.MapHelper.BaseUrl;
            Common.IP_ADDRESS = Intent.GetStringExtra("UPDATE_HOST") ?? Common.IP_ADDRESS;
            // This line has no fallback, so a launch without this extra sets the admin code to
            // null. The admin password check in Configuration uses this value when the driver has
            // no admin code of its own.
            Common.ADMIN_CODE = Intent.GetStringExtra("ADMIN_CODE");
            Droid.StartupHelper.Initialize(this);

            var lPhone = (TelephonyManager)GetSystemService(TelephonyService);
            PhoneInfo.CarrierName = lPhone.NetworkOperatorName;
            PhoneInfo.Manufacturer = Build.Manufacturer;
            PhoneInfo.Model = Build.Model;
            PhoneInfo.OSVersion = Build.VERSION.Release;
            PhoneInfo.DevicePhoneNo = AppInfo.DevicePhoneNo;
            PhoneInfo.AskIfPhoneNoIsCorrect = AppInfo.AskIfPhoneNoCorrect;
            AppInfo.AppVersion = PackageManager.GetPackageInfo(PackageName, 0).VersionName;
            PhoneInfo.AppVersion = AppInfo.AppVersionAsDouble;
            try
            {
                // The offset is the server's epoch time minus the local UTC epoch time. For
                // example, a server time of 1000 and a local time of 990 give 10. If the call
                // fails, the error is only logged and the offset keeps its earlier value, so
                // startup goes on.
                AppInfo.ServerTimeOffset = AppInfo.GetServerTime() - DateTime.UtcNow.ToEpochTime(true);
            }
            catch (Exception ex)
            {
                LogIt("Server time: " + ex.Message);
            }
            AppInfo.SetupShortcut();
            // When there is no saved file, the default DriverInfo stays in place.
            if (File.Exists(AppInfo.MyDriverInfoFile))
                MyDriverInfo = JsonConvert.DeserializeObject<DriverInfo>(File.ReadAllText(AppInfo.MyDriverInfoFile));
            // This must come after the load above, so that the charge is built from the restored
            // driver.
            ChargeInfo = new ChargeInfo(MyDriverInfo);
            // The activity is passed twice. Because it implements IReaderStateChangedListener, the
            // reader's events arrive at the callbacks in the Card reader region.
            RenveDexReaderController = new ReaderController(this, this);
            // Every start begins at the login step, even when a driver was restored.
            AppInfo.CurrentStep = AppStep.Login;
            DisplayStep();
            IsAppStartingUp = false;
        }

        public static void DisplayStep()
        {
            DriverProcess.DisplayStep();
        }

        public static void ProcessStep(bool pOkPressed)
        {
            DriverProcess.ProcessStep(pOkPressed);
        }

        public static string VersionLabel
        {
            // For example, a version of 1.2 and a driver "Ann" with ID 7 give "GallaBex v1.2  Ann
            // (7)". With no driver name, DriverLabel is empty and the label ends in the two
            // spaces.
            get { return string.Format("{0} v{1}  {2}", AppName, AppInfo.AppVersion, DriverLabel); }
        }

        public static string DriverLabel
        {
            get { return StringUtils.IsNullOrEmpty(MyDriverInfo.DriverName) ? "" : string.Format("{0} ({1})", MyDriverInfo.DriverName, MyDriverInfo.DriverID); }
        }

        static ISharedPreferences Preferences
        {
            // A private preferences store named after AppName, fetched again on every access.
            get { return MyApplication.GetSharedPreferences(AppName, FileCreationMode.Private); }
        }

        public string VehicleNo
        {
            get { return Preferences.GetString("VehicleNo", ""); }
            // Commit writes the change before the setter returns.
            set { var lEditor = Preferences.Edit(); lEditor.PutString("VehicleNo", value); lEditor.Commit(); }
        }

        /// <summary>
        /// Charges kept on the tablet while the service could not take them.
        /// </summary>
        public List<ChargeInfo> MyStoreForwards
        {
            get
            {
                // The file is read again on every get, and a missing file gives an empty list. The
                // setter overwrites the whole file, so to change one charge a caller gets the
                // list, edits it and sets it back.
                return File.Exists(AppInfo.MyStoreForwardFile)
                    ? JsonConvert.DeserializeObject<List<ChargeInfo>>(File.ReadAllText(AppInfo.MyStoreForwardFile))
                    : new List<ChargeInfo>();
            }
            set { File.WriteAllText(AppInfo.MyStoreForwardFile, JsonConvert.SerializeObject(value)); }
        }

        public static AffDriverLoginInfo GetLoginInfo()
        {
            var lJson = Preferences.GetString("LoginInfo", "");
            // When nothing is stored, an empty AffDriverLoginInfo comes back instead of null.
            return StringUtils.IsNullOrEmpty(lJson) ? new AffDriverLoginInfo() : JsonConvert.DeserializeObject<AffDriverLoginInfo>(lJson);
        }

        public static void SaveLoginInfo(AffDriverLoginInfo pLoginInfo)
        {
            var lEditor = Preferences.Edit();
            lEditor.PutString("LoginInfo", JsonConvert.SerializeObject(pLoginInfo));
            lEditor.Commit();
        }

        public static void SaveDriverInfoToDevice()
        {
            File.WriteAllText(AppInfo.MyDriverInfoFile, JsonConvert.SerializeObject(MyDriverInfo));
        }

        public static bool RunAsTest()
        {
            return Preferences.GetBoolean("RunAsTest", false);
        }

        public static void ShowPleaseWait()
        {
            // The work is posted to the UI thread, so this can be called from any thread. The null
            // check keeps a second call from stacking another dialog.
            MyApplication.RunOnUiThread(() =>
            {
                if (mPleaseWait == null)
                    mPleaseWait = ProgressDialog.Show(MyApplication, "", "Please wait...");
            });
        }

        public static void HidePleaseWait()
        {
            MyApplication.RunOnUiThread(() =>
            {
                if (mPleaseWait != null)
                    mPleaseWait.Dismiss();
                // The field is cleared even when no dialog was open, so the next ShowPleaseWait
                // always creates a fresh one.
                mPleaseWait = null;
            });
        }

        public static void ShowWaitProgress()
        {
            ShowPleaseWait();
        }

        public static void HideWaitProgress()
        {
            HidePleaseWait();
        }

        public static void ShowKeyboard(EditText pView)
        {
            pView.RequestFocus();
            ((InputMethodManager)MyApplication.GetSystemService(InputMethodService)).ShowSoftInput(pView, ShowFlags.Forced);
        }

        public static void HideKeyboard(EditText pView)
        {
            ((InputMethodManager)MyApplication.GetSystemService(InputMethodService)).HideSoftInputFromWindow(pView.WindowToken, HideSoftInputFlags.None);
        }

        public static void ShowErrorMessage(string pTitle, string pMessage)
        {
            MyApplication.ShowAlert(pTitle, pMessage, null, false);
        }

        /// <summary>
        /// A dialog with OK (running pOkHandler) and, when asked, Cancel.
        /// </summary>
        public void ShowAlert(string pTitle, string pMessage, EventHandler<DialogClickEventArgs> pOkHandler, bool pShowCancel)
        {
            // A null handler is swapped for an empty one, so OK always closes the dialog.
            var lBuilder = new AlertDialog.Builder(this).SetTitle(pTitle).SetMessage(pMessage)
                .SetPositiveButton("OK", pOkHandler ?? ((s, e) => { }));
            if (pShowCancel)
                lBuilder.SetNegativeButton("Cancel", (s, e) => { });
            lBuilder.Show();
        }

        /// <summary>
        /// Closes the wait dialog that a screen leaves open.
        /// </summary>
        public void RemoveDisplayDialog()
        {
            HidePleaseWait();
        }

        public static void DownloadNewVersion()
        {
            new AutoUpdateAppAsync().Execute();
        }

        protected override Dialog OnCreateDialog(int id)
        {
            // The id is ignored: every request gets a new horizontal progress dialog, which is
            // kept in MyProgressDialog where other code can reach it.
            MyProgressDialog = new ProgressDialog(this);
            MyProgressDialog.SetMessage("Downloading the new version...");
            MyProgressDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            return MyProgressDialog;
        }

        public static void EndApp()
        {
            MyApplication.Finish();
        }

        public static void LogIt(string pMessage)
        {
            // Log lines go to standard error with a "[log] " prefix.
            Console.Error.WriteLine("[log] " + pMessage);
        }

        public static void LogEvent(string pEvent)
        {
            LogIt(pEvent);
        }

        public static void PlayAlertSound(int pSoundId)
        {
            MediaPlayer.Create(MyApplication, pSoundId).Start();
        }

        /// <summary>
        /// The camera's picture of the voided check, shrunk for sending, then its preview.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // When the capture is cancelled or fails, the current step is drawn again without
            // being changed.
            if (resultCode != Result.Ok)
            {
                DisplayStep();
                return;
            }
            // The picture at data.Data is shrunk with the bounds 800 and 600 and kept in MyBitmap
            // for the preview step.
            MyBitmap = BitMapUtils.ShrinkBitmap(data.Data, 800, 600, ContentResolver);
            AppInfo.CurrentStep = AppStep.BankDepositCheckPreview;
            DisplayStep();
        }

        #region Card reader
        /// <summary>
        /// Plugging or unplugging the reader redraws the swipe step, so the screen follows whether
        /// a reader is present.
        /// </summary>
        public void OnDevicePlugged() { RedrawSwipeStep(); }
        public void OnDeviceUnplugged() { RedrawSwipeStep(); }
        /// <summary>
        /// The remaining reader events need no action here.
        /// </summary>
        public void OnCardSwipeDetected() { }
        public void OnDecodingStart() { }
        public void OnError(string p0) { LogIt("Reader: " + p0); }
        public void OnInterrupted() { }
        public void OnNoDeviceDetected() { }
        public void OnTimeout() { }
        public void OnWaitingForCardSwipe() { }
        public void OnWaitingForDevice() { }

        /// <summary>
        /// A good swipe: the card number and expiry are read from track 2 of the decrypted tracks
        /// (";PAN=YYMM...?"), and the charge goes on as a keyed card would after its CVV.
        /// </summary>
        public void OnDecodeCompleted(string p0, string p1, string p2, int p3, int p4, string p5, string p6, string p7)
        {
            // The encrypted tracks in p2 are decrypted with Triple DES in CBC mode using
            // ReaderKey. This happens before the work is posted to the UI thread and before the
            // step check.
            string lTracks = RenveDexCrypto.TDES.DecryptCBC(p2, ReaderKey);
            RunOnUiThread(() =>
            {
                if (AppInfo.CurrentStep != AppStep.Swipe)
                    return;
                // p3 is the start and p4 the length of track 2 within the decrypted text. Text
                // that is too short gives an empty track, which fails the check below.
                string lTrack2 = lTracks.Length >= p3 + p4 ? lTracks.Substring(p3, p4) : "";
                int lSeparator = lTrack2.IndexOf('=');
                // Example: ";1234=2512..." has its separator at index 5. It needs a length of at
                // least 10, so that both two-digit fields exist after the "=".
                if (!lTrack2.StartsWith(";") || lSeparator < 0 || lTrack2.Length < lSeparator + 5)
                {
                    OnDecodeError(ReaderController.DecodeResult.DecodeUnknownError);
                    return;
                }
                var lCharge = ChargeInfo;
                // In the example, this takes the four characters between ";" and "=", giving
                // "1234".
                lCharge.CardNo = lTrack2.Substring(1, lSeparator - 1);
                // The month comes from the two characters at separator+3 and the year from those
                // at separator+1: "12" and "25" in the example. The year is tried only when the
                // month passes. A failure shows lCharge.ErrorMsg and leaves the step unchanged.
                // Non-digit characters there make Convert.ToInt32 throw.
                if (!lCharge.FillCardExpMonth(Convert.ToInt32(lTrack2.Substring(lSeparator + 3, 2))) ||
                    !lCharge.FillCardExpYear(Convert.ToInt32(lTrack2.Substring(lSeparator + 1, 2))))
                {
                    new MessageForm(MyConstants.InvalidExpiryCaption, lCharge.ErrorMsg).Show();
                    return;
                }
                // The card is marked as swiped and the bad-swipe count is cleared. The step then
                // moves on as if OK had been pressed.
                lCharge.Swiped = true;
                BadSwipeCount = 0;
                ProcessStep(true);
            });
        }

        /// <summary>
        /// While the swipe step is current it is drawn again: with the reader present it starts
        /// the reader, else it goes on to keyed entry.
        /// </summary>
        void RedrawSwipeStep()
        {
            RunOnUiThread(() =>
            {
                // Plug events during other steps change nothing on screen.
                if (AppInfo.CurrentStep == AppStep.Swipe)
                    DisplayStep();
            });
        }

        /// <summary>
        /// A bad swipe counts, and the swipe step shows again (from the third, keyed entry).
        /// </summary>
        public void OnDecodeError(ReaderController.DecodeResult p0)
        {
            RunOnUiThread(() =>
            {
                if (AppInfo.CurrentStep != AppStep.Swipe)
                    return;
                // Only errors during the swipe step count toward BadSwipeCount.
                BadSwipeCount++;
                DisplayStep();
            });
        }
        #endregion
    }
}
