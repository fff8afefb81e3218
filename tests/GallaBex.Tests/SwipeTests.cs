using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using GallaBex.Enums;
using NetRenvedexReaderDevice;
using Xunit;

namespace GallaBex.Tests
{
    // Swiped cards through the card reader stand-in, against the ride service stand-in.
    [Collection("CardReader")]
    public class SwipeTests : IDisposable
    {
        readonly Device d = new Device().Start();
        bool loggedIn;

        public SwipeTests() => AppStart.BadSwipeCount = 0;

        public void Dispose() => d.Dispose();

        const string SwipeScreen = "lvCLChargeInfo ListView", KeyedEntry = "btnCharge Button \"Charge\"";

        // Logs in, plugs the reader if asked, and enters a metered fare (in cents) with the first tip.
        string ToSwipe(string fare, bool plug = true)
        {
            if (!loggedIn)
            {
                loggedIn = true;
                d.Login();
            }
            if (plug) CardReaderDevice.Plug();
            d.Run("tap imageView1");
            d.Keys(fare, "tap btnNext");
            return d.Run("tap btnNext", "tap btnTip1");
        }

        // The tracks as a reader sends them: Triple DES (two keys, CBC, zero IV and padding) under the reader key.
        static string Encrypt(string tracks)
        {
            using var des = TripleDES.Create();
            var key = Convert.FromHexString(CardReaderDevice.Key);
            des.Key = key.Concat(key.Take(8)).ToArray();
            return Convert.ToHexString(des.EncryptCbc(Encoding.ASCII.GetBytes(tracks), new byte[8], PaddingMode.Zeros));
        }

        [Fact]
        public void SwipedCardIsChargedWithoutKeyingAndSignsAtTheDriversAmount()
        {
            Assert.Contains("txtValue TextView \"$19.00\"", ToSwipe("1500"));
            Assert.True(CardReaderDevice.Swipe("4242424242424242", "3012", "Doe/Jane"));
            d.Sees("lblApproved TextView \"APPROVED\"");
            Assert.Equal(("4242424242424242", 12, 2030, true), (AppStart.ChargeInfo.CardNo, AppStart.ChargeInfo.CardExpMonth, AppStart.ChargeInfo.CardExpYear, AppStart.ChargeInfo.Swiped));
            var charge = JsonNode.Parse(File.ReadAllText(Path.Combine(d.Server.Data, "charges.json"))).AsArray().Last();
            Assert.Equal((true, 19m), ((bool)charge["Swiped"], (decimal)charge["Amount"]));

            d.Sees("buttonFlatRate", "tap btnNoThanks");
            ToSwipe("2500");
            Assert.True(CardReaderDevice.Swipe("4242424242424242", "3012", "Doe/Jane"));
            d.Sees("txtTotalSign TextView \"Fare $25.00 + Tip $5.00 + Service Fee $2.00 = Total $32.00\"");
        }

        [Fact]
        public void ThirdBadSwipeFallsThroughToKeyedEntry()
        {
            ToSwipe("1500");
            for (int i = 1; i <= 2; i++)
            {
                Assert.True(CardReaderDevice.SwipeBad());
                d.Sees(SwipeScreen);
                Assert.Equal(i, AppStart.BadSwipeCount);
            }
            Assert.True(CardReaderDevice.SwipeBad());
            d.Sees(KeyedEntry);
            Assert.True(AppStart.ChargeInfo.SwipeFailed);
            Assert.Contains("title: Enter Card Number", d.Run("tap btnCharge"));

            // The next ride starts with no bad swipes.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.NoRide; AppStart.DisplayStep(); });
            Assert.Contains(SwipeScreen, ToSwipe("1500"));
        }

        [Fact]
        public void WithoutTheReaderTheSwipeStepGoesToKeyedEntryAtOnce()
        {
            Assert.Contains(KeyedEntry, ToSwipe("1500", false));
            Assert.False(AppStart.ChargeInfo.SwipeFailed);
            Assert.False(CardReaderDevice.Swipe("4242424242424242", "3012", "Doe/Jane"));
            // Charge stops Confirm Total's idle timer, here and at the end, lest it reach a later Confirm Total.
            d.Run("tap btnCharge");

            // On the swipe screen, a reader plugged in is started and one unplugged leads to keyed entry.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.Swipe; new GallaBex.Forms.Swipe().Show(); });
            CardReaderDevice.Plug();
            d.Run("wait");
            Assert.True(CardReaderDevice.SwipeBad());
            d.Sees(SwipeScreen);
            CardReaderDevice.Unplug();
            d.Sees(KeyedEntry);
            d.Run("tap btnCharge");
        }

        [Fact]
        public void TrackTwoIsReadAfterTrackOneAndAMalformedOrExpiredOneIsRefused()
        {
            ToSwipe("1500");
            // Track 2 without its separator is a bad swipe, whatever track 1 holds.
            string t1 = "%B4242424242424242^DOE/JANE^3012101?", t2 = ";4242424242424242D3012101?";
            AppStart.MyApplication.OnDecodeCompleted("01", "FFFF", Encrypt(t1 + t2), t1.Length, t2.Length, "", "", "");
            d.Sees(SwipeScreen);
            Assert.Equal(1, AppStart.BadSwipeCount);
            Assert.Equal("", AppStart.ChargeInfo.CardNo);

            var past = DateTime.Today.AddMonths(-1).ToString("yyMM");
            Assert.True(CardReaderDevice.Swipe("4242424242424242", past, "Doe/Jane"));
            d.Sees("webview2 WebView html=\"The card has expired.\"");
            Assert.Equal(AppStep.Swipe, AppInfo.CurrentStep);
        }
    }
}
