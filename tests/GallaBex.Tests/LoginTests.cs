/*
 * Logs drivers in through the login screen of a fresh device, backed by its own server, and checks
 * screens, steps and stored data. The checks cover the idle screen, rejected phone numbers and
 * PINs, frozen and inactive accounts, the working city choice, forgotten PINs, ending a shift and
 * a suspension found by a profile refresh. Device.Login takes a phone number, a PIN and the text
 * to wait for. The server's drivers.json shows what the service saved.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GallaBex.Enums;
using Xunit;

namespace GallaBex.Tests
{
    // Login and what follows it, against the ride service stand-in (a fresh server and device per test).
    [Collection("CardReader")]
    public class LoginTests : System.IDisposable
    {
        readonly Device d = new Device().Start();

        public void Dispose() => d.Dispose();

        /// <summary>
        /// The driver record is found by DriverID in a data folder's drivers.json; First throws if
        /// no record has that ID.
        /// </summary>
        JsonNode Driver(string dir, long id) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "drivers.json"))).AsArray().First(n => (long)n["DriverID"] == id);

        [Fact]
        public void DriverLogsInToIdleScreen()
        {
            Assert.Contains("buttonFlatRate", d.Login("2015550101", "1111", "lblDriver TextView \"Ana Ruiz (1001)\""));
            Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);
        }

        [Fact]
        public void LoginRejectsBadCellEmptyPinAndWrongPin()
        {
            // The third argument is the screen text waited for: here a field error on the phone,
            // after which ToLogin returns to a clean login screen.
            d.Login("8015550101", "1111", "txtPhone EditText \"8015550101\" error=\"Invalid Phone Number\"");
            d.ToLogin();
            // A phone number without a PIN puts the error on the PIN field.
            Assert.Contains("txtPIN EditText \"\" error=\"Enter your PIN\"", d.Run("type txtPhone 2015550101", "tap btnSubmit"));
            d.Login("2015550101", "9999", Device.Html("Invalid PIN."));
            Assert.Equal(AppStep.Login, AppInfo.CurrentStep);
        }

        [Fact]
        public void FrozenAndInactiveAccountsAreToldSoAndStayAtLogin()
        {
            // Driver 1002 is told the account is registered in another app, driver 1003 that it is
            // deactivated; both stay at Login.
            var s = d.Login("2015550102", "2222", "tvTitle TextView \"RegisteredInDifferentApp\"");
            Assert.Contains("DriverID: 1002", s);
            Assert.Equal(AppStep.Login, AppInfo.CurrentStep);
            s = d.Login("2015550103", "3333", "tvTitle TextView \"DeactivatedCaption\"");
            Assert.Contains("DriverID: 1003", s);
            Assert.Equal(AppStep.Login, AppInfo.CurrentStep);
        }

        [Theory]
        [InlineData("btnNewark", "Newark")]
        [InlineData("btnElizabeth", "Elizabeth")]
        public void DriverAskedForWorkingCityChoosesItThenIdles(string button, string city)
        {
            d.Login("2015550104", "4444", "lblMsg TextView \"Select your working city\"");
            d.Sees("lblDriver TextView \"Dee Patel (1004)\"", "tap " + button);
            Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);
            // The chosen city is saved by the server in its drivers.json.
            Assert.Equal(city, (string)Driver(d.Server.Data, 1004)["WorkCity"]);
        }

        [Fact]
        public void LongPressOnLoginLogoOpensSettings()
        {
            d.ToLogin();
            Assert.Contains("gridMenuButtons GridView", d.Run("longtap logo"));
            Assert.Equal(AppStep.Configuration, AppInfo.CurrentStep);
        }

        [Fact]
        public void ForgotPinTextsThePinOrAsksToCallDispatch()
        {
            d.ToLogin();
            d.Sees("dialog \"Forgot PIN?\" \"Your PIN has been sent by text message to (201) 555-0101.\"",
                "type txtPhone 2015550101", "tap lblForgotPin");
            // The server should text the PIN within 5 seconds; its output is locked because the
            // server thread writes to it.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { lock (d.Server.Output) return d.Server.Output.Contains("[sms] 2015550101: Your PIN is 1111"); }, 5000), "the service texted no PIN");
            d.Run("button OK");
            // A number the service does not know gets the call Dispatch message instead.
            d.Sees("dialog \"Forgot PIN?\" \"Please contact Dispatch", "type txtPhone 1015550101", "tap lblForgotPin");
        }

        [Fact]
        public void EndShiftFromSettingsSignsOutToLogin()
        {
            d.Login("2015550101", "1111", "lblDriver TextView");
            Assert.Contains("#5 - Button \"End Shift\"", d.Run("longtap imgLogoWhite"));
            Assert.Contains("lblTitle TextView \"Driver Login\"", d.Run("item gridMenuButtons 5"));
            Assert.Equal(AppStep.Login, AppInfo.CurrentStep);
            // Ending the shift clears the driver ID to 0 and returns to the login screen.
            Assert.Equal(0, AppStart.MyDriverInfo.AffiliateDriverID);
        }

        [Fact]
        public void ProfileRefreshOfASuspendedDriverShowsAccountSuspended()
        {
            d.Login("2015550101", "1111", "lblDriver TextView");
            // The server reads its data once: a second one, on a copy where the driver is inactive.
            var copy = Path.Combine(d.Dir, "service2");
            Directory.CreateDirectory(copy);
            var drivers = JsonNode.Parse(File.ReadAllText(Path.Combine(d.Server.Data, "drivers.json"))).AsArray();
            drivers.First(n => (long)n["DriverID"] == 1001)["Active"] = false;
            File.WriteAllText(Path.Combine(copy, "drivers.json"), drivers.ToJsonString());
            // The new server has its own folder and the edited data copy, and the app's REST URLs
            // are pointed at it.
            using var suspended = new RideServer(Path.Combine(d.Dir, "service3"), copy);
            AppInfo.REST_URL = AppInfo.REST_URL_TEST = suspended.Url;

            // The refresh timer's handler is called directly, so the test need not wait for the
            // timer.
            AppInfo.mTimerLatestDriverInfo_Elapsed(null, null);
            var s = d.Sees("tvTitle TextView \"Account Suspended\"");
            Assert.Contains("Driver ID is: 1001", s);
            Assert.Equal(AppStep.Login, AppInfo.CurrentStep);
        }
    }
}
