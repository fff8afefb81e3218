/*
 * Drives the settings menu through scripted taps and typing, and checks the screen text that comes
 * back. It covers the PIN-protected transaction view, the training guide, and the admin screen's
 * car number, Wi-Fi, update, city and quit actions. It also covers the admin code rule and the
 * idle screen's version check. Each test gets its own started Device and disposes it. Host events
 * are read under a lock on the event list, because the list is filled while a test waits. The last
 * test builds TransListResult values directly and inspects the HTML they render.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GallaBex.Enums;
using GallaBex.Utils;
using Xunit;

namespace GallaBex.Tests
{
    // The settings menu's charge customers, training manual and admin, and new versions.
    [Collection("CardReader")]
    public class MenuTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test starts from a fresh Device. The
        /// "CardReader" collection keeps these tests from running alongside others that change the
        /// same static settings, such as AppInfo.REST_URL.
        /// </summary>
        readonly Device d = new Device().Start();

        public void Dispose() => d.Dispose();

        // From the idle screen: the settings menu's item, then the password dialog.
        string Unlock(int item, string password) => d.Run("longtap imgLogoWhite", "item gridMenuButtons " + item, "type addressField " + password, "button OK");

        /// <summary>
        /// Polls for up to 10000 ms until some host event contains the text, taking the lock on
        /// every poll. On timeout, the failure message lists every event received, so it shows what
        /// did happen instead.
        /// </summary>
        void Event(string eventText) =>
            Assert.True(SpinWait.SpinUntil(() => { lock (d.Host.Events) return d.Host.Events.Any(e => e.Contains(eventText)); }, 10000),
                "no event " + eventText + " in\n" + string.Join("\n", d.Host.Events));

        [Fact]
        public void ChargeCustomersBehindPinShowTheMonthsTransactionsAndReturnToTheMenu()
        {
            // Logs in and waits for the driver label, which is the idle screen Unlock starts from.
            d.Login("2015550101", "1111", "lblDriver TextView");
            // The wrong PIN 1112 must give the "Unlock Failed" dialog before the right PIN is
            // tried.
            Assert.Contains("dialog \"Unlock Failed\" \"The Password is Incorrect.\"", Unlock(0, "1112"));
            // Dismisses the dialog and backs out, so the next Unlock starts again from the idle
            // screen.
            d.Run("button OK", "tap btnBack");
            Assert.Contains("btnThisMonth Button", Unlock(0, "1111"));
            // Voucher 700001 was charged five hours ago: this month, or last month early on the 1st.
            var month = DateTime.Now.AddHours(-5).Month == DateTime.Now.Month ? "btnThisMonth" : "btnLastMonth";
            // The voucher's row, ending in $28.00, must appear after the chosen month is tapped.
            d.Sees("700001,$28.00,", "tap " + month);
            // Submit returns to the month choice, which still shows the last-month button.
            Assert.Contains("btnLastMonth Button", d.Run("tap btnSubmitForm"));

            // Both REST addresses point at a local port where nothing answers, so the next query
            // fails and shows the RestAPI problem page.
            AppInfo.REST_URL = AppInfo.REST_URL_TEST = "http://127.0.0.1:9/";
            d.Sees(Device.Html("Detected_problem_with_RestAPI"), "tap btnThisMonth");
        }

        [Fact]
        public void DriverTrainingShowsTheGuideAndBackReturns()
        {
            d.Login("2015550101", "1111", "lblDriver TextView");
            // Item 2 opens without a password and loads the tablet guide's URL into the web view.
            Assert.Contains("webViewTXT WebView url=" + AppInfo.ELROTIX_TABLET_GUIDE, d.Run("longtap imgLogoWhite", "item gridMenuButtons 2"));
            // Submit returns to the settings grid, and the step must be Configuration again.
            Assert.Contains("gridMenuButtons GridView", d.Run("tap btnSubmitForm"));
            Assert.Equal(AppStep.Configuration, AppInfo.CurrentStep);
        }

        [Fact]
        public void AdminSavesCarNumberOpensWiFiUpdatesChoosesCityAndQuits()
        {
            d.Login("2015550101", "1111", "lblDriver TextView");
            // Admin is item 4. It refuses 1234, and after the dialog is dismissed it accepts 9876.
            Assert.Contains("dialog \"Unlock Failed\" \"The Password is Incorrect.\"", Unlock(4, "1234"));
            d.Run("button OK", "tap btnBack");
            Assert.Contains("GetSettings_BtnCarNumber", Unlock(4, "9876"));

            // The two deletes clear the current car number before 77 is keyed. Next then saves it
            // and goes back to the admin screen.
            d.Run("tap GetSettings_BtnCarNumber", "tap btnDelete", "tap btnDelete");
            Assert.Contains("GetSettings_BtnSetWiFi", d.Keys("77", "tap btnNext"));
            Assert.Equal("77", AppStart.MyApplication.VehicleNo);

            d.Run("tap GetSettings_BtnSetWiFi");
            // Wi-Fi must show up as an activity event for the system Wi-Fi settings.
            Event("[activity] android.settings.WIFI_SETTINGS");
            d.Run("tap GetSettings_BtnAppUpdate");
            // The update lands in the sdcard Download folder under the Device's directory, and is
            // opened with a VIEW intent.
            Event("[activity] android.intent.action.VIEW file://" + d.Dir + "/sdcard/Download/GallaBex/");
            // A failed download says so and starts no installer.
            File.Delete(Path.Combine(d.Server.Data, "GallaBex.apk"));
            d.Run("tap GetSettings_BtnAppUpdate");
            d.Sees("dialog \"Download Failed\"");
            // Only the VIEW event from the first update may exist; a second one would mean the
            // failed download still launched the installer.
            lock (d.Host.Events) Assert.Single(d.Host.Events, e => e.Contains("android.intent.action.VIEW"));
            d.Run("button OK");
            Assert.Contains("lblMsg TextView \"Select your working city\"", d.Run("tap GetSettings_BtnWorkCity"));

            // The Admin step is redrawn through Invoke, and quit is tapped through Host.Run. The
            // host must then be marked ended and report its process killed.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.Admin; AppStart.DisplayStep(); });
            d.Host.Run("tap GetSettings_BtnQuitApp");
            Assert.True(d.Host.Ended);
            Event("[process] killed");
        }

        [Fact]
        public void AdminPasswordIsTheSettingsCodeWithoutADriversCode()
        {
            // ToLogin leaves no driver logged in, so the menu is opened from "logo" and Admin sits
            // at item 2.
            d.ToLogin();
            // Not logged in: Driver Training, Enter Fare Manually, Admin.
            d.Run("longtap logo", "item gridMenuButtons 2", "type addressField 9876", "button OK");
            // Run with no steps returns the current screen, which here must be the refusal of
            // 9876.
            Assert.Contains("dialog \"Unlock Failed\"", d.Run());
            d.Run("button OK");
            Assert.Contains("GetSettings_BtnQuitApp", d.Run("item gridMenuButtons 2", "type addressField 0000", "button OK"));
            // Without the ADMIN_CODE setting no password unlocks it.
            Common.ADMIN_CODE = null;
            d.ToLogin();
            d.Run("longtap logo", "item gridMenuButtons 2", "type addressField 0000", "button OK");
            Assert.Contains("dialog \"Unlock Failed\"", d.Run());
        }

        [Fact]
        public void NewerVersionOffersTheDownloadWhichInstallsIt()
        {
            const string notice = "A new version of the app is available. Download it now?";
            // Driver 2015550108 logs in to the newer-version notice, matched through Device.Html.
            d.Login("2015550108", "8888", Device.Html(notice));
            // Cancel leads on to the idle screen; the notice comes back when idle is drawn again.
            Assert.Contains("buttonFlatRate", d.Run("tap imgCancelButton"));
            // Redrawing the NoRide step on the host brings the notice back.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.NoRide; AppStart.DisplayStep(); });
            Assert.Contains(Device.Html(notice), d.Run());
            d.Run("tap imgYesButton");
            Event("[activity] android.intent.action.VIEW file://" + d.Dir + "/sdcard/Download/GallaBex/");
        }

        [Fact]
        public void UnsupportedVersionForcesTheDownloadOfTheServersPackage()
        {
            // Driver 2015550109 lands on the unsupported notice, and the step must be
            // DownLoadNewVersion.
            d.Login("2015550109", "9999", Device.Html("This version of the app is no longer supported. Please download the new version."));
            Assert.Equal(AppStep.DownLoadNewVersion, AppInfo.CurrentStep);
            d.Run("tap imgOkButton");
            Event("[activity] android.intent.action.VIEW file://" + d.Dir + "/sdcard/Download/GallaBex/");
            string file;
            lock (d.Host.Events) file = d.Host.Events.Last(e => e.Contains("GallaBex.apk")).Split(' ')[2]["file://".Length..];
            // The downloaded file must match the server's package byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(d.Server.Data, "GallaBex.apk")), File.ReadAllBytes(file));
            Assert.DoesNotContain("Downloading", d.Run());
        }

        // The installed version is 1.0.
        [Theory]
        [InlineData(1.0, 1.0, "buttonFlatRate")]
        [InlineData(1.1, 0.0, "Download it now?")]
        [InlineData(1.1, 1.1, "no longer supported")]
        [InlineData(0.0, 1.1, "no longer supported")]
        public void IdleScreenComparesTheInstalledVersion(double android, double min, string expect)
        {
            d.Login("2015550101", "1111", "lblDriver TextView");
            // The installed version is 1.0. Equal versions with a minimum of 1.0 leave the idle
            // screen. A newer version of 1.1 with minimum 0.0 offers the download. A minimum of
            // 1.1 forces it even when the newer version is 0.0, so the minimum check wins.
            d.Host.Invoke(() =>
            {
                AppStart.MyDriverInfo.AndroidAppVersion = android;
                AppStart.MyDriverInfo.MinAppVersion = min;
                AppInfo.CurrentStep = AppStep.NoRide;
                AppStart.DisplayStep();
            });
            Assert.Contains(expect, d.Run());
        }

        [Fact]
        public void TransactionsPageCountsAndTablesEachList()
        {
            // Three paid, two unpaid and one pending give 3 + 2 + 1 = 6 transactions, 2 of them
            // unpaid. The "*" inside U2 is shown as a line break.
            var r = new TransListResult { PaidTrans = "P1|P2|P3", Trans = "U1|U2*X", PendingTrans = "N1" };
            var s = r.GetResultAsHTML(true);
            Assert.Contains("Transactions: 6 (Unpaid: 2)", s);
            Assert.Contains("<b>Pending Trans (1)</b>", s);
            Assert.Contains("<b>U2<br />X</b>", s);
            // Unpaid first, then pending, then paid.
            Assert.True(s.IndexOf(">U1<") < s.IndexOf(">N1<") && s.IndexOf(">N1<") < s.IndexOf(">P1<"));

            s = new TransListResult { PaidTrans = "P1|P2|P3", Trans = "U1|U2" }.GetResultAsHTML(false);
            // Without unpaid trips there is no unpaid table, so no total heading either.
            Assert.DoesNotContain(">U1<", s);
            Assert.DoesNotContain("Transactions:", s);
            // Without unpaid trips the paid table still appears, with every entry down to P3.
            Assert.Contains("<b>Paid Trans</b>", s);
            Assert.Contains(">P3<", s);

            // The Trans amounts $12.50 + $7.50 total $20.00 over 2 transactions, and the master
            // voucher list has 2 entries.
            s = new TransListResult { IsMasterVoucher = true, MasterVoucher = "M1|M2", Trans = "A1,$12.50|A2,$7.50" }.GetResultAsHTML(true);
            Assert.Contains("Master Voucher Transactions: 2 Total: $20.00", s);
            Assert.Contains("Master Vouchers: 2", s);

            // Four swiped plus one manual make 5 unpaid, of which 4 were swiped.
            s = new TransListResult { UnPaidSwipe = "S1|S2|S3|S4", UnPaidManual = "M1" }.GetUnPaidResultsAsHTML();
            Assert.Contains("Unpaid Transactions: 5 (Swiped: 4)", s);
            Assert.Contains("Manual Transactions: 1", s);
        }
    }
}
