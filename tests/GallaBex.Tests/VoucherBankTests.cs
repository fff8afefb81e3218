/*
 * Tests kiosk voucher redemption and bank routing entry from the settings menu, driving screens
 * and then checking the JSON files the server writes. Keys turns digits into keypad taps ending
 * with Next. Show redraws a step on the host with fresh charge and profile objects, so a test can
 * start mid-flow without logging in. Photo writes a 60x30 gray PNG that the camera step receives.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GallaBex.Enums;
using GallaBex.Utils;
using SkiaSharp;
using Xunit;

namespace GallaBex.Tests
{
    // Kiosk vouchers and the bank routing info with its voided check, from the settings menu.
    [Collection("CardReader")]
    public class VoucherBankTests : System.IDisposable
    {
        readonly Device d = new Device().Start();

        public void Dispose() => d.Dispose();

        static string Html(string text) => "webview2 WebView html=\"" + text;

        /// <summary>
        /// Example: "25" becomes "tap btn2", "tap btn5", "tap btnNext".
        /// </summary>
        static string[] Keys(string digits) => digits.Select(c => "tap btn" + c).Append("tap btnNext").ToArray();

        JsonNode Data(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(d.Server.Data, file)));

        void Show(AppStep step) => d.Host.Invoke(() =>
        {
            // Gives the step new charge info built from the current driver info and an empty
            // profile before the step is drawn.
            AppStart.ChargeInfo = new ChargeInfo(AppStart.MyDriverInfo);
            AppStart.NewDriverProfile = new DriverProfile();
            AppInfo.CurrentStep = step;
            AppStart.DisplayStep();
        });

        string Photo()
        {
            var f = Path.Combine(d.Dir, "check.png");
            using var b = new SKBitmap(60, 30);
            b.Erase(SKColors.LightGray);
            File.WriteAllBytes(f, b.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return f;
        }

        [Fact]
        public void KioskVoucherIsValidatedThenItsFlatRateChargedWithoutTip()
        {
            d.Login("2015550106", "6666");
            // Menu item 1 takes the kiosk number 123456. The last four digits 4444 then lead to
            // the fare entry.
            d.Run("longtap imgLogoWhite", "item gridMenuButtons 1", "type txtValue 123456", "tap btnOk");
            d.Sees("title: Enter Voucher Flat Rate Fare", Keys("4444"));
            // The keys 2500 show as 25.00, so the fare is keyed in cents.
            var s = d.Run(Keys("2500"));
            Assert.Contains("lblValue TextView \"123456\"", s);
            Assert.Contains("lblValue TextView \"25.00\"", s);
            d.Sees("lblApproved TextView \"APPROVED\"", "tap btnCharge");
            // The voucher must be marked Used. The last charge records it with a fare of 25 and no
            // tip.
            Assert.True((bool)Data("vouchers.json").AsArray().First(v => (string)v["TransNo"] == "123456")["Used"]);
            var charge = Data("charges.json").AsArray().Last();
            Assert.Equal("123456", (string)charge["KioskVoucher"]);
            Assert.Equal(25m, (decimal)charge["Fare"]);
            Assert.Null(charge["Tip"]);
        }

        [Fact]
        public void VoucherNeedsSixOrTwelveCharactersAndFourCardDigitsAndARefusalGoesIdle()
        {
            Show(AppStep.KioskVoucher);
            // Five characters are refused. Twelve letters and digits pass, but three card digits
            // are then refused.
            Assert.Contains(Html("The kiosk transaction number must have 6 or 12 characters."), d.Run("type txtValue 12345", "tap btnOk"));
            d.Run("tap imgOkButton", "type txtValue AB12CD34EF56", "tap btnOk");
            Assert.Contains(Html("Please enter the last 4 digits of the card."), d.Run(Keys("444")));

            Show(AppStep.KioskVoucher);
            d.Run("type txtValue 654321", "tap btnOk");
            // Voucher 654321 is refused as already redeemed, and the app goes idle.
            d.Sees(Html("This voucher has already been redeemed."), Keys("0005"));
            Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);

            // No answer, or one that is not Valid, refuses the voucher too.
            using var maps = new DirectionsTests.Maps();
            // The test tries two addresses: a local port with no service, and a server that
            // answers but not Valid. WaitIdle lets the host finish handling the answer before the
            // step is checked.
            foreach (var url in new[] { "http://127.0.0.1:9/", maps.Url })
            {
                AppInfo.REST_URL = url;
                Show(AppStep.KioskVoucher);
                d.Run("type txtValue 123456", "tap btnOk");
                d.Run(Keys("4444"));
                d.Host.WaitIdle();
                Assert.Equal(AppStep.NoRide, AppInfo.CurrentStep);
            }
        }

        [Fact]
        public void BankInfoIsSavedWithTheCheckPhotoThenPayoutMessageThenMenu()
        {
            d.Login("2015550106", "6666");
            // Item 2 first shows a dialog, then asks for the driver's PIN 6666.
            d.Run("longtap imgLogoWhite", "item gridMenuButtons 2");
            Assert.Contains("dialog \"Change Bank Routing Info\"", d.Run());
            d.Run("button OK", "type addressField 6666", "button OK");
            // Each number is keyed twice, and the second entry must match the first.
            d.Run(Keys("011000015"));
            d.Run(Keys("011000015"));
            d.Run(Keys("987654321"));
            d.Run(Keys("987654321"));
            Assert.Contains("CarNum_LblMessage TextView \"Voided Check\"", d.Run("type txtValue Fay Chen", "tap btnOk"));
            var photo = Photo();
            // The photo step takes the file, and the preview must show its 60x30 size.
            d.Sees("TakePicture_ImageView ImageView bitmap=60x30", "photo " + photo, "tap KeypadButtonOK");
            // Back on the preview returns to the camera screen.
            Assert.Contains("TextView2 TextView \"Tap OK to open the camera.\"", d.Run("tap Logo_BackImageView"));
            d.Sees("TakePicture_ImageView ImageView bitmap=60x30", "photo " + photo, "tap KeypadButtonOK");
            d.Sees(Html("Your bank information has been saved."), "tap KeypadButtonOK");
            // The driver's routing number, account number and holder are saved, and the check is
            // stored as 1006.png.
            var driver = Data("drivers.json").AsArray().First(n => (long)n["DriverID"] == 1006);
            Assert.Equal(("011000015", "987654321", "Fay Chen"), ((string)driver["BankRouting"], (string)driver["BankAcctNo"], (string)driver["BankHolder"]));
            Assert.True(File.Exists(Path.Combine(d.Server.Data, "checks", "1006.png")));
            Assert.Contains("gridMenuButtons GridView", d.Run("tap imgOkButton"));
            Assert.Equal(AppStep.Configuration, AppInfo.CurrentStep);
        }

        [Fact]
        public void BankEntryChecksRoutingAccountAndHolderAndATabletWithoutCamera()
        {
            Show(AppStep.BankRouting);
            // Eight routing digits are refused as too short.
            Assert.Contains("Routing (ABA) Number is too short", d.Run(Keys("01100001")));
            d.Run("tap imgOkButton");
            d.Run(Keys("011000015"));
            // A mismatched confirmation is refused, and OK goes back to the first routing entry.
            Assert.Contains("routing numbers do not match", d.Run(Keys("011000051")));
            Assert.Contains("title: Enter Routing (ABA) Number", d.Run("tap imgOkButton"));
            d.Run("tap btnNext");
            d.Run(Keys("011000015"));
            d.Run(Keys("987654321"));
            Assert.Contains("account numbers do not match", d.Run(Keys("987654312")));
            Assert.Contains("title: Enter Account Number", d.Run("tap imgOkButton"));
            d.Run("tap btnNext");
            d.Run(Keys("987654321"));
            // An empty holder name is refused.
            Assert.Contains("holder's name is missing", d.Run("type txtValue ", "tap btnOk"));
            d.Run("tap imgOkButton", "type txtValue Fay Chen", "tap btnOk");

            // Without a camera the app shows a message and fires no IMAGE_CAPTURE event; Back then
            // returns to the settings grid.
            d.Host.HasCamera = false;
            Assert.Contains(Html("This tablet has no camera."), d.Run("tap KeypadButtonOK"));
            Assert.DoesNotContain(d.Host.Events, e => e.Contains("IMAGE_CAPTURE"));
            d.Run("tap imgOkButton");
            Assert.Contains("gridMenuButtons GridView", d.Run("tap Logo_BackImageView"));
        }
    }
}
