/*
 * Drives a started device through the fare, card and receipt screens by tapping and typing, and
 * reads back the screen dumps it returns. It also checks ChargeInfo totals, fee tiers and expiry
 * rules directly. ToCard brings a fare from idle to card number entry, Card fills number, expiry
 * and CVV, and Step jumps straight to one step on the host thread. Printed polls what the server
 * writes. The tests share static AppInfo and AppStart state, so they depend on xUnit's collection
 * keeping them from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GallaBex.Enums;
using GallaBex.Forms;
using GallaBex.Utils;
using MobileTransWebAPI.Controllers;
using Xunit;

namespace GallaBex.Tests
{
    // Charging a fare with a keyed card, receipts and store and forward, against the ride service stand-in.
    [Collection("CardReader")]
    public class ChargeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own started
        /// device, which Dispose shuts down.
        /// </summary>
        readonly Device d = new Device().Start();

        public void Dispose() => d.Dispose();

        // From idle: a metered fare (in cents), no tolls, the first tip button, the total confirmed;
        // answers the Confirm Total screen.
        string ToCard(string fare)
        {
            d.Run("tap imageView1");
            d.Keys(fare, "tap btnNext");
            d.Run("tap btnNext", "tap btnTip1");
            // Sees returns the screen once the Charge button is shown, before it is tapped, so the
            // caller gets the Confirm Total dump; after the tap the flow expects the card number.
            var s = d.Sees("btnCharge Button");
            d.Run("tap btnCharge");
            return s;
        }

        /// <summary>
        /// The value line is indented under its title as the dump prints a row, so a match ties a
        /// value to its own title and not to another row's.
        /// </summary>
        static string Row(string title, string value) => "lblTitle TextView \"" + title + "\"\n      lblValue TextView \"" + value + "\"";

        /// <summary>
        /// The expiry is typed as MMyy and the default CVV has three digits; each entry is
        /// confirmed with Next before the next one is typed.
        /// </summary>
        void Card(string no, string exp = "1230", string cvv = "123")
        {
            d.Keys(no, "tap btnNext");
            d.Keys(exp, "tap btnNext");
            d.Keys(cvv, "tap btnNext");
        }

        /// <summary>
        /// Setting CurrentStep and calling DisplayStep on the host thread shows that screen without
        /// walking the flow; the returned dump is the screen after Next, which holds any error
        /// message.
        /// </summary>
        string Step(AppStep step, string keys)
        {
            // The fare pad starts from the fare entered before: start each from none.
            d.Host.Invoke(() => { if (step == AppStep.Fare) AppStart.ChargeInfo.Fare = 0; AppInfo.CurrentStep = step; AppStart.DisplayStep(); });
            return d.Keys(keys, "tap btnNext");
        }

        /// <summary>
        /// The lock is needed because the server thread appends to Output while this reads it; the
        /// result is false if the text is absent after 5 seconds.
        /// </summary>
        bool Printed(string text) => SpinWait.SpinUntil(() => { lock (d.Server.Output) return d.Server.Output.Any(l => l.Contains(text)); }, 5000);

        [Fact]
        public void MeteredFareWithTipFeeAndSignatureIsApprovedThenOkReturnsToIdle()
        {
            d.Login();
            // Confirm Total lists the fee of the current amounts: $1 on 18.00, then $2 once a
            // higher tip makes it 25.00.
            var s = ToCard("1500");
            Assert.Contains(Row("Service Fee", "1.00"), s);
            Assert.Contains(Row("Total", "19.00"), s);
            // Back on the total returns to the tip amount.
            d.Run("tap btnBackSpace", "tap btnBack", "tap btnDelete", "tap btnDelete", "tap btnDelete");
            s = d.Keys("1000", "tap btnNext");
            Assert.Contains(Row("Service Fee", "2.00"), s);
            Assert.Contains(Row("Total", "27.00"), s);
            d.Run("tap btnCharge");
            Card("4242424242424242");
            // Next with an empty signature box raises the Attention dialog, and the same dump
            // carries the sum line of the signature screen.
            s = d.Run("tap btnMasterNext");
            Assert.Contains("txtTotalSign TextView \"Fare $15.00 + Tip $10.00 + Service Fee $2.00 = Total $27.00\"", s);
            Assert.Contains("dialog \"Attention\" \"Please sign in the box before you go on.\"", s);
            // Sees closes the dialog, draws a stroke in sigView and presses Next, then waits for
            // APPROVED; the approval screen shows the 27.00 total.
            s = d.Sees("lblApproved TextView \"APPROVED\"", "button OK", "touch sigView 10,10 50,60 120,80 200,40", "tap btnMasterNext");
            Assert.Contains("txtScoreValue TextView \"27.00\"", s);
            // No Thanks on the approval screen returns to idle, where the flat rate button shows.
            d.Sees("buttonFlatRate", "tap btnNoThanks");
        }

        [Fact]
        public void DeclinedCardShowsReasonAndTryAgainReturnsToCvv()
        {
            d.Login();
            ToCard("500");
            Card("4000000000000002");
            d.Sees("lblReason TextView \"Insufficient funds.\"");
            // Back on the decline screen keeps the card number and expiry and asks only for the
            // CVV again.
            Assert.Contains("title: Enter CVV", d.Run("tap btnBack"));
            Assert.Equal(AppStep.CardCVV, AppInfo.CurrentStep);
        }

        [Fact]
        public void EachEntryCheckShowsItsMessageAndKeepsTheStep()
        {
            d.Login();
            // Each entry is a step, the keys typed there and the error message expected. A fare of
            // 349 cents is $3.49, below the $3.5 minimum, and 25001 is $250.01, above the limit.
            // The card numbers are one digit short for a non-Amex prefix and one digit long for
            // the Amex prefix. The expiry cases cover three digits, month 13 and last month.
            var checks = new List<(AppStep, string, string)>
            {
                (AppStep.Fare, "", MyConstants.FareIsMissing),
                (AppStep.Fare, "349", MyConstants.MinFareForTripIs + "$3.5"),
                (AppStep.Fare, "25001", MyConstants.FareCantBeGreaterThan + "$250"),
                (AppStep.CardNumber, "424242424242424", MyConstants.InvalidCardLength),
                (AppStep.CardNumber, "3782822463100051", MyConstants.InvalidCardLength),
                (AppStep.CardExpiry, "123", string.Format(MyConstants.InvalidExpiryFormat, DateTime.Today.AddYears(2).ToString("yy"), DateTime.Today.AddYears(2).Year)),
                (AppStep.CardExpiry, "1330", "The expiration month must be from 01 to 12."),
                (AppStep.CardExpiry, DateTime.Today.AddMonths(-1).ToString("MMyy"), "The card has expired."),
            };
            foreach (var (step, keys, message) in checks)
            {
                // Messages are compared in the form Device.Html gives them; after each error the
                // step must not have advanced.
                Assert.Contains(Device.Html(message), Step(step, keys));
                Assert.Equal(step, AppInfo.CurrentStep);
            }
            // A valid fare moves on to Tolls, and an expiry of this month moves on to the CVV.
            Step(AppStep.Fare, "2500");
            Assert.Equal(AppStep.Tolls, AppInfo.CurrentStep);
            Step(AppStep.CardExpiry, DateTime.Today.ToString("MMyy"));
            Assert.Equal(AppStep.CardCVV, AppInfo.CurrentStep);

            // The CVV has 4 digits for the Amex prefix (15-digit numbers), 3 otherwise.
            Step(AppStep.CardNumber, "378282246310005");
            Assert.Equal(AppStep.CardExpiry, AppInfo.CurrentStep);
            // The 15-digit Amex number from just before makes a three-digit CVV too short.
            Assert.Contains(Device.Html(MyConstants.InvalidAmexCVVLength), Step(AppStep.CardCVV, "123"));
            Step(AppStep.CardCVV, "1234");
            Assert.Equal(AppStep.Signature, AppInfo.CurrentStep);
            // Entering a 16-digit number sets the CVV length back to three, so two digits are
            // rejected and the step stays at CVV.
            Step(AppStep.CardNumber, "4242424242424242");
            Assert.Contains(Device.Html(MyConstants.InvalidCVVLength), Step(AppStep.CardCVV, "12"));
            Assert.Equal(AppStep.CardCVV, AppInfo.CurrentStep);
        }

        [Fact]
        public void TotalsAndFeeTiers()
        {
            // The tiers are listed out of order: the results show that the tier with the lowest
            // MaxAmount covering the amount applies, and that amounts above every tier still get
            // the last fee.
            var driver = new DriverInfo { TPFeesList = new List<FeeTier> { new FeeTier { MaxAmount = 100, Fee = 2 }, new FeeTier { MaxAmount = 20, Fee = 1 } } };
            var c = new ChargeInfo(driver) { Fare = 20, Tolls = 3, MiscFee = 1, Gratuity = 4, TPFee = 2 };
            // Fare 20 + tolls 3 + misc 1 = 24 base, plus tip 4 = 28, plus TPFee 2 = 30 charged;
            // the tip is figured on the base of 24.
            Assert.Equal((24m, 28m, 30m, 24m), (c.TotalBase, c.TotalWithTip, c.TotalCharge, c.TotalChargeForTip()));
            // 0 and 20 fall in the tier up to 20, which gives 1; 20.01 and 100 fall in the tier up
            // to 100, which gives 2; 1000 is above both and still gives 2. A driver with no tiers
            // pays no fee.
            Assert.Equal(new[] { 1m, 1m, 2m, 2m, 2m }, new[] { 0m, 20m, 20.01m, 100m, 1000m }.Select(c.GetMelvaVoFee));
            Assert.Equal(0m, new ChargeInfo(new DriverInfo()).GetMelvaVoFee(50));

            // Expiry: this month is still good, last month is not.
            Assert.True(c.FillCardExpMonth(DateTime.Today.Month));
            // The year is passed as two digits and stored as four.
            Assert.True(c.FillCardExpYear(DateTime.Today.Year % 100));
            Assert.Equal(DateTime.Today.Year, c.CardExpYear);
            // Month 0 is rejected, and so is last year, which sets the expired message.
            Assert.False(c.FillCardExpMonth(0));
            Assert.False(c.FillCardExpYear(DateTime.Today.Year % 100 - 1));
            Assert.Equal("The card has expired.", c.ErrorMsg);
        }

        [Theory]
        [InlineData(40, 3.33, "btnTip2", "image=tip25pct", 10.83)] // 25% of fare and tolls, to the cent
        [InlineData(10, 5, "btnTip3", "image=tip4dollar", 4)] // a fare of 10 or less: dollar amounts
        public void TipButtonsGivePercentOverTenDollarsElseDollarAmounts(decimal fare, decimal tolls, string button, string icon, decimal tip)
        {
            d.Login();
            // Fare, tolls and step are set on the host thread, so the tip screen is drawn for
            // these amounts without typing them.
            d.Host.Invoke(() =>
            {
                AppStart.ChargeInfo.Fare = fare;
                AppStart.ChargeInfo.Tolls = tolls;
                AppInfo.CurrentStep = AppStep.SelectTip;
                AppStart.DisplayStep();
            });
            // Run with no action returns the current screen, here checked for the icon that shows
            // what the tip button gives.
            Assert.Contains(icon, d.Run());
            d.Sees("btnCharge Button", "tap " + button);
            Assert.Equal(tip, AppStart.ChargeInfo.Gratuity);
            // Charge stops Confirm Total's idle timer, which would reach the next test's Confirm Total.
            d.Run("tap btnCharge");
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.SelectTip; AppStart.DisplayStep(); });
            // The fourth tip button opens entry of a custom tip.
            Assert.Contains("title: Enter Tip", d.Run("tap btnTip4"));
            Assert.Equal(AppStep.TipOther, AppInfo.CurrentStep);
        }

        [Fact]
        public void ReceiptByTextAndEMailAfterItsChecksThenSentScreenBackToIdle()
        {
            d.Login();
            ToCard("500");
            Card("4242424242424242");
            d.Sees("APPROVED");
            d.Run("tap btnSMS");
            // A six-digit number fails the phone check; imgOkButton closes the message and the
            // full number is then typed.
            Assert.Contains(Device.Html(MyConstants.InvalidReceiptPhone), d.Keys("201555", "tap btnNext"));
            d.Run("tap imgOkButton");
            d.Keys("2015550142");
            d.Sees("lblSent TextView \"Receipt Sent\"", "tap btnNext");
            // The server logs each text receipt with an [sms] prefix, the number and the receipt.
            Assert.True(Printed("[sms] 2015550142: Receipt "), "no text receipt");
            d.Sees("buttonFlatRate", "tap imgOkButton");

            // Jumping back to the approval screen lets the e-mail receipt be tested without a
            // second charge.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.ChargeApproved; AppStart.DisplayStep(); });
            // An address without a dot after the @ fails the e-mail check.
            Assert.Contains(Device.Html(MyConstants.InvalidReceiptEMail), d.Run("tap btnEmail", "type txtValue rider@example", "tap btnOk"));
            d.Run("tap imgOkButton");
            d.Run("type txtValue rider@example.com", "tap btnOk");
            Assert.True(Printed("[email] rider@example.com: Receipt "), "no e-mail receipt");
            // The sent screen's timer, as its OK, goes back to idle (the flow's own timers take 5 and 10 s).
            d.Host.Invoke(() => new ReceiptSent { MyTimer = new System.Timers.Timer(50) }.Show());
            d.Sees("buttonFlatRate");
        }

        [Fact]
        public void TestCardShowsDemonstrationNoticesThenApprovalTimesOutToIdle()
        {
            d.Login();
            ToCard("500");
            Card("4111111111111111");
            d.Sees("lblApproved TextView \"TEST CARD APPROVED\"");
            // With the test card, the SMS button shows a Demonstration notice and the step stays
            // at ChargeApproved.
            Assert.Contains("tvTitle TextView \"Demonstration\"", d.Run("tap btnSMS"));
            Assert.Equal(AppStep.ChargeApproved, AppInfo.CurrentStep);
            d.Sees("TEST CARD APPROVED", "tap imgOkButton");
            Assert.Contains("tvTitle TextView \"Demonstration\"", d.Run("tap btnEmail"));
            // The approval screen's timer, as its OK, goes back to idle.
            d.Host.Invoke(() => new ChargeApproved(null, new System.Timers.Timer(50)).Show());
            d.Sees("buttonFlatRate");
        }

        [Fact]
        public void UnreachableChargeIsStoredForADriverAllowedElseDeclined()
        {
            // Driver 1005, as the reference prefix below shows, may store charges when the charge
            // cannot be sent.
            d.Login("2015550105", "5555");
            ToCard("500");
            Card("4000000000000119");
            var s = d.Sees("lblApproved TextView \"STORED AND APPROVED\"");
            // A stored charge hides the receipt table and shows the stored notice instead.
            Assert.Contains("tblReceipt TableLayout gone", s);
            Assert.Contains("lblApprovedSF TextView \"Stored: the charge is kept on this tablet.\"", s);
            var stored = AppStart.MyApplication.MyStoreForwards.Single();
            Assert.True(stored.StoreForward);
            // The stored reference starts with SF and the driver ID; the screen shows MS- followed
            // by its last segment.
            Assert.StartsWith("SF-1005-", stored.ReferenceNo);
            Assert.Contains("txtScoreValue TextView \"MS-" + stored.ReferenceNo.Split('-').Last() + "\"", s);
            d.Sees("buttonFlatRate", "tap btnOK");

            // The device is started again and logs in as the default driver, who may not store, so
            // the same card is declined.
            d.Start();
            d.Login();
            ToCard("500");
            Card("4000000000000119");
            d.Sees("lblTitle TextView \"Charge Declined\"");
            Assert.Equal(AppStep.ChargeDeclined, AppInfo.CurrentStep);
        }
    }
}
