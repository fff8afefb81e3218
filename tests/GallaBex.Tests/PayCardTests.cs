/*
 * Tests one driver's pay card screens: self-redemption with its same-day fee, delayed funding
 * without a fee, the funding screen's OK button and low-funds warning, and the one-minute wait
 * between fundings. It also tests the QR code. The constructor sets AppStart.LastPayCardFundedTime
 * to DateTime.MinValue, so a funding left from another test cannot trigger the one-minute refusal.
 * Balances are read from the server's paycards.json. The QR code is read back from the image
 * view's bitmap and decoded with ZXing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Android.Widget;
using GallaBex.Enums;
using GallaBex.Forms;
using LanvoDex;
using MobileTransWebAPI.Models;
using SkiaSharp;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace GallaBex.Tests
{
    // The pay card of driver 1007 (Gus): self-redemption, delayed funding, his QR code.
    [Collection("CardReader")]
    public class PayCardTests : IDisposable
    {
        readonly Device d = new Device().Start();

        public PayCardTests() => AppStart.LastPayCardFundedTime = DateTime.MinValue;

        public void Dispose() => d.Dispose();

        /// <summary>
        /// The closing quote is left off, so a Contains check matches a message that begins with
        /// the given text.
        /// </summary>
        static string Html(string text) => "webview2 WebView html=\"" + text;

        /// <summary>
        /// A list row as two lines: the title, then the value indented six spaces. Callers strip
        /// "\r" so that the "\n" here matches.
        /// </summary>
        static string Row(string title, string value) => "text TextView \"" + title + "\"\n      value TextView \"" + value + "\"";

        // Settings menu row N, behind the driver PIN.
        string Menu(int n, string expect)
        {
            // Redraws the Configuration step on the host, then picks the row and enters the
            // driver's login PIN 7777.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.Configuration; AppStart.DisplayStep(); });
            return d.Sees(expect, "item gridMenuButtons " + n, "type addressField 7777", "button OK");
        }

        /// <summary>
        /// Reads the first card's Balance from paycards.json as a decimal.
        /// </summary>
        decimal Balance => (decimal)JsonNode.Parse(File.ReadAllText(Path.Combine(d.Server.Data, "paycards.json")))[0]["Balance"];

        [Fact]
        public void SelfRedemptionFundsTheVouchersLessTheSameDayFeeOnceAMinute()
        {
            d.Login("2015550107", "7777");
            var s = Menu(4, "lblMessage TextView \"Pay Card Self-Redemption\"");
            Assert.Contains("tvMessage2 TextView \"Vouchers available for payment: 5\"", s);
            Assert.Contains("tvDriverFee TextView \"Same-day fee per voucher: $1.50\"", s);
            s = d.Run("tap btnOk").Replace("\r", "");
            // 5 vouchers at $1.50 make the $7.50 fee, and $151.00 − $7.50 leaves $143.50 for the
            // card.
            Assert.Contains(Row("Voucher Funding Subtotal", "$151.00"), s);
            Assert.Contains(Row("Card Fee - same day", "$7.50"), s);
            Assert.Contains(Row("Total funded to card", "$143.50"), s);
            s = d.Sees("tvTitle TextView \"Funding\"", "tap btnPayNow");
            Assert.Contains(Html("$143.50 for 5 voucher(s) was loaded to your pay card ending 9424."), s);
            // 155.50 − 143.50 means the card held $12.00 before. The delayed test agrees: 101 − 89
            // = 12.
            Assert.Equal(155.50m, Balance);
            // A second funding within the minute is refused before it reaches the service.
            Assert.Contains(Html("Your pay card was funded less than a minute ago."), d.Run("tap imgOkButton", "tap btnPayNow"));
            // The balance must be unchanged after the refused second funding.
            Assert.Equal(155.50m, Balance);
        }

        [Fact]
        public void DelayedFundingHasNoFeeThenNoOneIsAvailableAndOkReturnsToTheMenu()
        {
            d.Login("2015550107", "7777");
            var s = Menu(5, "tvMessageDelayed TextView \"Vouchers of the last 48 hours are funded later.\"");
            // Delayed funding hides the fee line.
            Assert.Contains("tvDriverFee TextView invisible", s);
            s = d.Run("tap btnOk").Replace("\r", "");
            // Three voucher rows totalling $89.00 raise the $12.00 balance to $101.
            Assert.Contains("lvDetails ListView rows=3", s);
            Assert.Contains(Row("Total funded to card", "$89.00"), s);
            d.Sees(Html("$89.00 for 3 voucher(s)"), "tap btnPayNow");
            Assert.Equal(101m, Balance);
            // Reopening delayed funding finds nothing left to fund.
            s = Menu(5, "tvTitle TextView \"No One Available.\"");
            Assert.Contains(Html("No vouchers older than 48 hours are waiting for payment."), s);
            Assert.Contains("gridMenuButtons GridView", d.Run("tap imgOkButton"));
            Assert.Equal(AppStep.Configuration, AppInfo.CurrentStep);

            // So does OK on a funding answer that is not OK (the service is down).
            AppInfo.REST_URL = AppInfo.REST_URL_TEST = "http://127.0.0.1:9/";
            Menu(4, "tvTitle TextView \"Status Code Not OK\"");
            Assert.Contains("gridMenuButtons GridView", d.Run("tap imgOkButton"));
        }

        /// <summary>
        /// Sets a $2 fee and the given funding info. The confirmation step goes through
        /// DisplayStep; any other step shows a new FundPayCard directly.
        /// </summary>
        void Funding(FundingPayCardInfo info, AppStep step) => d.Host.Invoke(() =>
        {
            AppStart.MyDriverInfo.SelfRedemptionFee = 2m;
            FundPayCard.MyFundingInfo = info;
            AppInfo.CurrentStep = step;
            if (step == AppStep.FundPayCardConfirmation) AppStart.DisplayStep(); else new FundPayCard().Show();
        });

        [Fact]
        public void FundingScreenHidesOkWithNothingToFundWarnsAtLowFundsAndBackWaitsAMinute()
        {
            // Zero loads available hides OK even with vouchers waiting. A FundingAcctAmt of 500,
            // equal to DisplayFundingMsgAt, shows the warning.
            var info = new FundingPayCardInfo { PayCardLoadsAvailable = 0, VouchersAvailableForPayment = 2, TotalVoucherPayout = 40, FundingAcctAmt = 500, DisplayFundingMsgAt = 500 };
            Funding(info, AppStep.FundPayCard);
            var s = d.Run();
            Assert.Contains("btnOk ImageView gone", s);
            Assert.Contains("tvPaymentWarning TextView \"Funding may take longer today.\"", s);
            // One load but a payout of 0 still hides OK, and 501 is above the 500 threshold, so
            // the warning is gone.
            info.PayCardLoadsAvailable = 1; info.TotalVoucherPayout = 0; info.FundingAcctAmt = 501;
            Funding(info, AppStep.FundPayCard);
            Assert.Contains("btnOk ImageView gone", d.Run());
            Assert.Contains("tvPaymentWarning TextView gone", d.Run());

            // Cancel on the confirmation within 60 s of a funding shows the same message; after it, goes back.
            info.TotalVoucherPayout = 40;
            // 55 s ago falls inside the minute.
            AppStart.LastPayCardFundedTime = DateTime.Now.AddSeconds(-55);
            Funding(info, AppStep.FundPayCardConfirmation);
            Assert.Contains(Html("Your pay card was funded less than a minute ago."), d.Run("tap btnBack"));
            // 61 s ago is past the minute, so Back returns to the FundPayCard step.
            AppStart.LastPayCardFundedTime = DateTime.Now.AddSeconds(-61);
            d.Run("tap imgOkButton", "tap btnBack");
            Assert.Equal(AppStep.FundPayCard, AppInfo.CurrentStep);
        }

        [Fact]
        public void PayCardQrCodeDecodesToTheDriversIdsAndBackReturnsToTheMenu()
        {
            d.Login("2015550107", "7777");
            Menu(6, "imgBarcode ImageView bitmap=200x200");
            var view = d.Host.Activity.FindViewById<ImageView>(Resource.Id.imgBarcode);
            // The image's pixels are reached through the ImageView's non-public bitmap field.
            var bitmap = (Android.Graphics.Bitmap)typeof(ImageView).GetField("bitmap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            var png = new MemoryStream();
            bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, png);
            // The bitmap goes out as PNG and into SkiaSharp as Bgra8888, so its bytes match the
            // BGRA32 layout given to RGBLuminanceSource.
            using var sk = SKBitmap.Decode(png.ToArray()).Copy(SKColorType.Bgra8888);
            var source = new RGBLuminanceSource(sk.Bytes, sk.Width, sk.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            var text = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
            // The QR text is wrapped in angle brackets. The inner part goes through the Decrypt
            // extension and is then parsed as JSON.
            Assert.StartsWith("<", text);
            Assert.EndsWith(">", text);
            var ids = JsonNode.Parse(text[1..^1].Decrypt());
            Assert.Equal((5007L, 10L, "2015550107"), ((long)ids["AffiliateDriverID"], (long)ids["AffiliateID"], (string)ids["Cell"]));

            // Back returns to the settings grid and the Configuration step.
            Assert.Contains("gridMenuButtons GridView", d.Run("tap btnBack"));
            Assert.Equal(AppStep.Configuration, AppInfo.CurrentStep);
        }
    }
}
