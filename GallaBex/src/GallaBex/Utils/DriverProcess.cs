/*
 * Drives a step-by-step driver screen flow keyed on AppInfo.CurrentStep. DisplayStep shows the
 * form for the current step, and sometimes first redirects to another step and shows that instead.
 * ProcessStep handles the answer to that form: it reads the entered value from the static KeyPad,
 * DataEntry or SelectTip values, validates it, writes it to AppStart.ChargeInfo or
 * AppStart.NewDriverProfile, and picks the next step. It then redisplays through
 * AppStart.DisplayStep unless a charge, a background task or a form it already showed takes over.
 * The kiosk voucher and card-digit steps must run in that order, because they fill one shared
 * voucher request between them.
 */
using System;
using System.Text;
using System.Threading;
using GallaBex.Enums;
using GallaBex.Forms;
using MobileTransWebAPI.Controllers;
using MobileTransWebAPI.Models;
using LanvoDex;
using String = System.String;

namespace GallaBex.Utils
{
    /// <summary>
    /// Holds only static members; the one piece of state kept here is the pending voucher request,
    /// and everything else lives on AppStart and AppInfo.
    /// </summary>
    public class DriverProcess
    {
        /// <summary>
        /// Built in two stages: the KioskVoucher step replaces it with a fresh request holding the
        /// voucher number, and the ValidateVoucherByCardNo step adds the card digits and validates
        /// it. Replacing it on each accepted voucher means card digits from an earlier attempt
        /// never reach a new voucher.
        /// </summary>
        private static ValidateVoucherRequest _validateVoucherRequest = new ValidateVoucherRequest();

        #region Display Step
        /// <summary>
        /// Shows the screen for AppInfo.CurrentStep. Login and NoRide may change the step and call
        /// this method again, and Swipe changes it and hands off to AppStart.DisplayStep. Some
        /// steps, such as the pay-card funding steps, show only a wait indicator and start a
        /// request instead of opening a form.
        /// </summary>
        public static void DisplayStep()
        {
            // The splash screen is finished on the first display, and the reference is cleared so
            // later calls do not finish it again.
            if (AppStart.MySplashScreen != null)
            {
                AppStart.MySplashScreen.Finish();
                AppStart.MySplashScreen = null;
            }

            // With no SIM card and a lost connection outside start-up, no step form is shown; the
            // no-signal message is shown and the flow steps back instead.
            if (!AppInfo.IsSimCardPresent && AppStart.LostConnection && !AppStart.IsAppStartingUp)
            {
                ShowNoPhoneSignal();
                return;
            }

            switch (AppInfo.CurrentStep)
            {
                case AppStep.CardCVV:
                    // The CVV length follows the card type: a card number with the Amex prefix
                    // allows 4 digits and any other allows 3, which matches the check in
                    // ProcessStep's CardCVV case. This prefix test ignores case.
                    int cvvLength = AppStart.ChargeInfo.CardNo.StartsWith(MyConstants.AmexCardPrefix,
                                                                          StringComparison.CurrentCultureIgnoreCase) ? 4 : 3;
                    new KeyPad(MyConstants.EnterCardVerificationCode, KeyPadType.Number, cvvLength,
                               MyConstants.PleaseEnterCardVerificationCodeOnBackOfCard).Show(false);
                    break;
                case AppStep.KioskVoucher:
                    // ProcessStep accepts only 6 or 12 characters here; upper-case input is
                    // requested through the Android input flag.
                    new DataEntry(MyConstants.EnterKioskTransactionNo, MyConstants.EnterKioskVoucher, "",
                                  Android.Text.InputTypes.TextFlagCapCharacters).Show();
                    break;
                case AppStep.CarNo:
                    // The header names a medallion number for taxi drivers and a vehicle number
                    // otherwise. The 4-digit keypad starts with the stored vehicle number.
                    string carNoHeader = AppStart.MyDriverInfo.IsTaxi() ? MyConstants.EnterMedallionNo : MyConstants.EnterVehicleNo;
                    new KeyPad(carNoHeader, KeyPadType.Number, 4, true, AppStart.MyApplication.VehicleNo, "").Show(false);
                    break;
                case AppStep.DevicePhoneNo:
                    // The 10-digit limit matches the exact length that ProcessStep's DevicePhoneNo
                    // case requires.
                    new KeyPad(MyConstants.EnterDevicePhoneNo, KeyPadType.PhoneNo, 10, true,
                               PhoneInfo.DevicePhoneNo, MyConstants.DevicePhoneNoExplanation).Show(true);
                    break;
                case AppStep.Tolls:
                    string tollText = MyConstants.EnterTollAmount;
                    decimal tolls = AppStart.ChargeInfo.Tolls;
                    // The keypad is seeded in cents. The amount is rounded to two decimals by the
                    // "###.00" format, parsed back, and multiplied by 100. For example, tolls of
                    // 12.5 give "12.50", which becomes 12.50 and then 1250. Both the format and
                    // the parse use the current culture.
                    decimal tollStarting = Convert.ToDecimal(tolls.ToString("###.00")) * 100;
                    new KeyPad(tollText, KeyPadType.Number, 6, true, tollStarting.ToString(),
                                MyConstants.TollsExplanation).Show(false);
                    break;
                case AppStep.Configuration:
                    new Configuration().Show();
                    break;
                case AppStep.FlatRate:
                    // Choosing flat rate marks the charge as flat rate and clears any earlier
                    // swipe failure before a new fare is typed. A voucher on the charge switches
                    // to the voucher wording.
                    AppStart.ChargeInfo.FlatRate = true;
                    AppStart.ChargeInfo.SwipeFailed = false;
                    string flatRateText = MyConstants.EnterFlatRateFare;
                    string flatRateExplanation = MyConstants.FlatRateFareExplanation;
                    if (!StringUtils.IsNullOrEmpty(AppStart.ChargeInfo.VoucherNo))
                    {
                        flatRateText = MyConstants.EnterVoucherFlatRateFare;
                        flatRateExplanation = MyConstants.VoucherFlatRateExplanation;
                    }
                    // Same cents conversion as the tolls case, applied to the current fare; a fare
                    // of 8.75 seeds 875.
                    decimal flatRateStarting = Convert.ToDecimal(AppStart.ChargeInfo.Fare.ToString("###.00")) * 100;
                    new KeyPad(flatRateText, KeyPadType.Number, 6, true, flatRateStarting.ToString(), flatRateExplanation).Show(false);
                    break;
                case AppStep.Admin:
                    new AdminMenu().Show();
                    break;
                case AppStep.Fare:
                    // The metered path clears the flat-rate flag, so ChargeInfo records whichever
                    // fare entry was used last.
                    AppStart.ChargeInfo.FlatRate = false;
                    AppStart.ChargeInfo.SwipeFailed = false;
                    decimal fareStarting = Convert.ToDecimal(AppStart.ChargeInfo.Fare.ToString("###.00")) * 100;
                    new KeyPad(MyConstants.EnterMeteredFare, KeyPadType.Number, 6, true, fareStarting.ToString(),
                               MyConstants.MeteredFareExplanation).Show(false);
                    break;
                case AppStep.NoRide:
                    // With no affiliate driver ID, the driver is sent to the Login step, which is
                    // shown by calling this method again.
                    if (AppStart.MyDriverInfo.AffiliateDriverID == 0)
                    {
                        AppInfo.CurrentStep = AppStep.Login;
                        DisplayStep();
                        break;
                    }

                    // An app older than AndroidAppVersion always moves to the DownLoadNewVersion
                    // step. If it is also older than MinAppVersion, the mandatory notice is shown;
                    // otherwise the optional one is shown. ProcessStep's DownLoadNewVersion case
                    // handles both notices.
                    double appVersion = PhoneInfo.AppVersion;
                    if (appVersion < AppStart.MyDriverInfo.AndroidAppVersion)
                    {
                        AppInfo.CurrentStep = AppStep.DownLoadNewVersion;
                        if (appVersion < AppStart.MyDriverInfo.MinAppVersion)
                        {
                            ShowMustDownloadNewVersion();
                        }
                        else
                        {
                            MessageForm versionForm = new MessageForm(AppStart.AppName, MyConstants.NewVersionAvailable, true);
                            versionForm.Show(true);
                        }
                        break;
                    }

                    // This check is reached only when the app is not older than AndroidAppVersion.
                    // It still forces the download when MinAppVersion is higher. For example, with
                    // app 2.0, AndroidAppVersion 1.9 and MinAppVersion 2.1, the first check passes
                    // and this one blocks.
                    if (PhoneInfo.AppVersion < AppStart.MyDriverInfo.MinAppVersion)
                    {
                        ShowMustDownloadNewVersion();
                        break;
                    }

                    // Reaching the idle screen starts a new ChargeInfo from the driver info and
                    // resets the bad-swipe counter, so nothing from the previous ride carries
                    // over.
                    AppInfo.EnableTimerLatestDriverInfo();
                    AppStart.ChargeInfo = new ChargeInfo(AppStart.MyDriverInfo);
                    AppStart.BadSwipeCount = 0;
                    new NoRide().Show();
                    break;
                case AppStep.ChargeYourRide:
                    // Same reset as NoRide, but without the affiliate and version checks;
                    // ProcessStep uses this step after the optional update is declined.
                    AppInfo.EnableTimerLatestDriverInfo();
                    AppStart.ChargeInfo = new ChargeInfo(AppStart.MyDriverInfo);
                    AppStart.BadSwipeCount = 0;
                    new NoRide().Show();
                    break;
                case AppStep.SelectTip:
                    new SelectTip().Show();
                    break;
                case AppStep.Passengers:
                    new KeyPad(MyConstants.EnterPassengerCount, KeyPadType.Number, 2, true, "", MyConstants.PassengerCountExplanation).Show(false);
                    break;
                case AppStep.ChargeApproved:
                    new ChargeApproved().Show();
                    break;
                case AppStep.TipOther:
                    string tipText = MyConstants.EnterTipAmount;
                    // The tip is converted to cents without rounding, unlike the fare; a gratuity
                    // of 2.5 seeds 250.0.
                    decimal tip = AppStart.ChargeInfo.Gratuity * 100;
                    new KeyPad(tipText, KeyPadType.Number, 4, true, tip.ToString(),
                                MyConstants.AllowTipGreaterThen100).Show(false);
                    break;
                case AppStep.BankRoutingConfirm:
                    // The confirm keypad is shown without the routing number typed earlier, so the
                    // driver must type it again for ProcessStep to compare.
                    new KeyPad(MyConstants.ConfirmBankRouting, KeyPadType.Number, 9, false, MyConstants.BankDepositCaption).Show(false);
                    break;
                case AppStep.FundPayCardDelayed:
                    // No form is opened here; a wait indicator is shown while the delayed funding
                    // info is requested.
                    AppStart.ShowPleaseWait();
                    AppStart.GetLoginInfo().GetFundingInfoDelayed();
                    break;
                case AppStep.ReceiptToSMS:
                    String cell = AppStart.ChargeResult.SendReceiptToPhone;
                    new KeyPad(MyConstants.EnterReceiptPhone, KeyPadType.PhoneNo, 10, false, cell,
                               MyConstants.ReceiptViaSmsExplanation).Show(false);
                    break;
                case AppStep.TrainingManual:
                    try
                    {
                        // Any failure to open the guide is caught and shown as a message with the
                        // exception text, instead of reaching the caller.
                        new WebViewForm(AppInfo.ELROTIX_TABLET_GUIDE).Show(false);
                    }
                    catch (Exception ex)
                    {
                        new MessageForm(MyConstants.TrainingManualCaption, ex.Message).Show();
                    }
                    break;
                case AppStep.EnterDestination:
                    new AddressSearch().Show();
                    break;
                case AppStep.BankDepositPayout:
                    string payoutInfo = "";
                    StringBuilder payoutMessage = new StringBuilder(MyConstants.BankDepositPayoutHeader);
                    payoutMessage.AppendLine(String.Format(MyConstants.BankDepositPayoutFormat, payoutInfo));
                    // The step is moved to Configuration before the payout message is shown, so
                    // Configuration is already the current step while the message is up.
                    AppInfo.CurrentStep = AppStep.Configuration;
                    new MessageForm(MyConstants.BankDepositPayoutCaption, payoutMessage.ToString(), false).Show(true);
                    break;
                case AppStep.BankAcctNo:
                    new KeyPad(MyConstants.EnterBankAcctNo, KeyPadType.Number, 20, false,
                               AppStart.NewDriverProfile.BankAcctNo, MyConstants.BankDepositCaption).Show(false);
                    break;
                case AppStep.FundPayCardConfirmation:
                    new ConfirmPayCardFunding().Show();
                    break;
                case AppStep.BankDepositCheckPreview:
                    new BankDepositCheckPreview(AppStart.MyBitmap).Show();
                    break;
                case AppStep.BankDeposit:
                    new BankDeposit().Show();
                    break;
                case AppStep.Login:
                    // Login checks run in order: first the device phone number, if it must be
                    // confirmed, then the vehicle number, if it is empty, and only then the login
                    // form. ProcessStep returns to Login after the phone step, so both checks are
                    // passed through in turn.
                    AppStart.MyApplication.RemoveDisplayDialog();
                    if (PhoneInfo.AskIfPhoneNoIsCorrect)
                    {
                        AppInfo.CurrentStep = AppStep.DevicePhoneNo;
                        DisplayStep();
                    }
                    else if (StringUtils.IsNullOrEmpty(AppStart.MyApplication.VehicleNo))
                    {
                        AppInfo.CurrentStep = AppStep.CarNo;
                        DisplayStep();
                    }
                    else
                    {
                        new Login().Show();
                    }
                    break;
                case AppStep.ChargeDeclined:
                    new ChargeDeclined().Show();
                    break;
                case AppStep.Signature:
                    new Signature().Show();
                    break;
                case AppStep.RideEnded:
                    new RideEnded().Show();
                    break;
                case AppStep.WorkingCity:
                    new SelectLocation().Show();
                    break;
                case AppStep.EndApp:
                    // Ends the app; no form is shown.
                    AppStart.EndApp();
                    break;
                case AppStep.CardNumber:
                    // The keypad allows up to 16 digits; ProcessStep then requires 15 for Amex and
                    // 16 for other cards.
                    new KeyPad(MyConstants.EnterCardNo, KeyPadType.Number, 16, false, MyConstants.SwipeCardExplanation).Show(false);
                    break;
                case AppStep.CardExpiry:
                    // The four digits are read by ProcessStep as two for the month followed by two
                    // for the year.
                    new KeyPad(MyConstants.EnterCardExpiration, KeyPadType.Number, 4, MyConstants.CardExpireExplanation).Show(false);
                    break;
                case AppStep.BankHolder:
                    new DataEntry(MyConstants.BankDepositCaption, MyConstants.EnterBankHolder, AppStart.NewDriverProfile.BankHolder,
                                  Android.Text.InputTypes.TextVariationPersonName).Show();
                    break;
                case AppStep.ChargeListMenu:
                    new ChargeListMenu().Show();
                    break;
                case AppStep.BankRouting:
                    new KeyPad(MyConstants.EnterBankRouting, KeyPadType.Number, 9, false,
                               AppStart.NewDriverProfile.BankRouting, MyConstants.BankDepositCaption).Show(false);
                    break;
                case AppStep.ReceiptToEMail:
                    new DataEntry(MyConstants.EnterReceiptEMail, "", AppStart.ChargeResult.SendReceiptToEMail,
                                  Android.Text.InputTypes.TextVariationEmailAddress).Show();
                    break;
                case AppStep.ReceiptSent:
                    new ReceiptSent().Show();
                    break;
                case AppStep.ConfirmTotal:
                    new ConfirmTotal().Show();
                    break;
                case AppStep.BankAcctNoConfirm:
                    new KeyPad(MyConstants.ConfirmBankAcctNo, KeyPadType.Number, 20, false, MyConstants.BankDepositCaption).Show(false);
                    break;
                case AppStep.FundPayCard:
                    AppStart.ShowPleaseWait();
                    AppStart.GetLoginInfo().GetFundingInfo();
                    break;
                case AppStep.Barcode:
                    new Barcode().Show();
                    break;
                case AppStep.ValidateVoucherByCardNo:
                    new KeyPad(MyConstants.EnterLast4OfCard, KeyPadType.Number, 4, false, MyConstants.EnterLast4OfCardExplanation).Show(false);
                    break;
                case AppStep.Swipe:
                    // The swipe form is used only when a reader is present, no voucher is set, and
                    // either fewer than 3 bad swipes have happened or the fare is zero. A reader
                    // that is not idle is stopped first so that StartReader begins from idle. In
                    // every other case the flow falls through to ConfirmTotal.
                    if (AppStart.RenveDexReaderController != null && AppStart.RenveDexReaderController.IsDevicePresent)
                    {
                        if ((AppStart.BadSwipeCount < 3 || AppStart.ChargeInfo.Fare == 0) &&
                            StringUtils.IsNullOrEmpty(AppStart.ChargeInfo.VoucherNo))
                        {
                            if (AppStart.RenveDexReaderController.ReaderState !=
                                Net.Renvedex.Reader.ReaderController.ReaderControllerState.StateIdle)
                                AppStart.RenveDexReaderController.StopReader();
                            new Swipe().Show();
                            AppStart.RenveDexReaderController.StartReader();
                            break;
                        }
                    }

                    // For example, after 3 bad swipes on a 20.00 fare, the flow goes to
                    // ConfirmTotal with SwipeFailed set. With a voucher and no bad swipes, it goes
                    // to ConfirmTotal with the flag untouched.
                    AppInfo.CurrentStep = AppStep.ConfirmTotal;
                    if (AppStart.BadSwipeCount > 2)
                        AppStart.ChargeInfo.SwipeFailed = true;
                    AppStart.DisplayStep();
                    break;
            }
        }
        #endregion

        #region Process Step
        /// <summary>
        /// Applies the answer to the current form. pOkPressed is true for OK; most steps treat
        /// false as a step back. Validation failures show a message and return early, which leaves
        /// CurrentStep unchanged and skips the redisplay at the end.
        /// </summary>
        public static void ProcessStep(Boolean pOkPressed)
        {
            // Placeholder objects are created first; they are kept only if reading the AppStart
            // values throws, which that empty catch swallows.
            DriverInfo driver = new DriverInfo();
            ChargeInfo charge = new ChargeInfo(driver);
            decimal amt;
            Boolean refresh = true;
            // The step is captured up front, so the error message names the step being handled
            // even after a case has changed CurrentStep.
            AppStep currentStep = AppInfo.CurrentStep;
            try
            {
                charge = AppStart.ChargeInfo;
                driver = AppStart.MyDriverInfo;
            }
            catch (Exception)
            {
            }

            // Any exception in a case, such as Convert.ToInt32 on non-numeric keypad text, ends in
            // one error message naming the step, with no redisplay.
            try
            {
                switch (currentStep)
                {
                    case AppStep.EnterDestination:
                        // OK opens the driving directions list; refresh stays set, so
                        // AppStart.DisplayStep also runs afterwards.
                        if (pOkPressed)
                        {
                            new DrivingDirectionsList().Show();
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.KioskVoucher:
                        string kioskVoucher = DataEntry.Value;
                        if (pOkPressed)
                        {
                            // Only vouchers of 6 or 12 characters are accepted. For example,
                            // "ABC123" passes and a 7-character entry is rejected. An accepted
                            // voucher also marks the charge to be paid to the driver's pay card
                            // and starts a fresh voucher request.
                            if (kioskVoucher.Length == 6 || kioskVoucher.Length == 12)
                            {
                                charge.VoucherNo = kioskVoucher;
                                charge.PayDriverPayCard = true;
                                _validateVoucherRequest = new ValidateVoucherRequest();
                                _validateVoucherRequest.VoucherNo = kioskVoucher;
                                AppInfo.CurrentStep = AppStep.ValidateVoucherByCardNo;
                            }
                            else
                            {
                                MessageForm f = new MessageForm(MyConstants.ErrorCaption,
                                                                MyConstants.InvalidKioskVoucherLength);
                                f.Show();
                                return;
                            }
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.Tolls:
                        if (pOkPressed)
                        {
                            // In the metered path, tolls follow the fare and lead to tip
                            // selection.
                            AppStart.ChargeInfo.Tolls = KeyPad.GetValue();
                            AppInfo.CurrentStep = AppStep.SelectTip;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.Configuration:
                        if (!pOkPressed)
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.Admin:
                        AppInfo.ReturnToPreviousStep();
                        break;
                    case AppStep.CarNo:
                        if (pOkPressed)
                        {
                            // An empty vehicle number is rejected with a message naming medallion
                            // or vehicle, as in DisplayStep. Cancel skips validation, and both
                            // answers return to the previous step.
                            if (StringUtils.IsNullOrEmpty(KeyPad.Value))
                            {
                                string msg1 = String.Format(MyConstants.VehicleNoMissingFormat,
                                                            AppStart.MyDriverInfo.IsTaxi() ? MyConstants.EnterMedallionNo : MyConstants.EnterVehicleNo);
                                MessageForm f1 = new MessageForm(MyConstants.VehicleCaption, msg1);
                                f1.Show();
                                return;
                            }
                            AppStart.MyApplication.VehicleNo = KeyPad.Value;
                        }
                        AppInfo.ReturnToPreviousStep();
                        break;
                    case AppStep.DevicePhoneNo:
                        // This case ignores pOkPressed. The value must be exactly 10 characters;
                        // it is stored on both AppInfo and LanvoDex.PhoneInfo. Both ask flags are
                        // cleared, which lets the Login step go on to the vehicle check instead of
                        // coming back here.
                        if (!StringUtils.IsNullOrEmpty(KeyPad.Value))
                        {
                            if (KeyPad.Value.Length == 10)
                            {
                                AppInfo.DevicePhoneNo = KeyPad.Value;
                                LanvoDex.PhoneInfo.PhoneNo = AppInfo.DevicePhoneNo;
                                AppInfo.AskIfPhoneNoCorrect = false;
                                LanvoDex.PhoneInfo.AskIfPhoneNoIsCorrect = false;
                                AppInfo.CurrentStep = AppStep.Login;
                            }
                            else
                            {
                                MessageForm f1 = new MessageForm(MyConstants.AppName, MyConstants.InvalidPhoneNoLen);
                                f1.Show();
                                return;
                            }
                        }
                        else
                        {
                            MessageForm f2 = new MessageForm(MyConstants.AppName, MyConstants.InvalidDevicePhoneNo);
                            f2.Show();
                            return;
                        }
                        break;
                    case AppStep.FlatRate:
                        if (pOkPressed)
                        {
                            // The fare is stored before it is checked, so a rejected value stays
                            // on the charge and seeds the keypad the next time it is shown. The
                            // checks are: not zero, not below StartingFare, and not above
                            // ChargeMaxSwipeAmount. With a starting fare of 3 and a maximum of
                            // 500, 2.50 and 600 are rejected and 25 is accepted.
                            charge.Fare = KeyPad.GetValue();
                            if (charge.Fare == 0)
                            {
                                MessageForm f0 = new MessageForm(MyConstants.FlatRateError, MyConstants.FlatRateIsMissing);
                                f0.Show();
                                return;
                            }

                            if (charge.Fare < driver.StartingFare)
                            {
                                String msg1 = MyConstants.MinFlatRateIs + driver.StartingFare.ToString("$#,###.##");
                                MessageForm f1 = new MessageForm(MyConstants.FlatRateError, msg1);
                                f1.Show();
                                return;
                            }

                            if (charge.Fare > driver.ChargeMaxSwipeAmount)
                            {
                                String msg1 = MyConstants.FlatRateCantBeGreaterThan +
                                              driver.ChargeMaxSwipeAmount.ToString("$#,###.##");
                                MessageForm f2 = new MessageForm(MyConstants.FlatRateError, msg1);
                                f2.Show();
                                return;
                            }

                            // A voucher ride goes straight to Swipe and skips tip selection; other
                            // rides go to SelectTip.
                            if (StringUtils.IsNullOrEmpty(charge.VoucherNo))
                                AppInfo.CurrentStep = AppStep.SelectTip;
                            else
                                AppInfo.CurrentStep = AppStep.Swipe;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.Fare:
                        if (pOkPressed)
                        {
                            // Same checks as the flat rate, but the metered path continues to
                            // Tolls.
                            charge.Fare = KeyPad.GetValue();
                            if (charge.Fare == 0)
                            {
                                MessageForm f0 = new MessageForm(MyConstants.FareError, MyConstants.FareIsMissing);
                                f0.Show();
                                return;
                            }

                            if (charge.Fare < driver.StartingFare)
                            {
                                String msg1 = MyConstants.MinFareForTripIs +
                                              driver.StartingFare.ToString("$#,###.##");
                                MessageForm f1 = new MessageForm(MyConstants.FareError, msg1);
                                f1.Show();
                                return;
                            }

                            if (charge.Fare > driver.ChargeMaxSwipeAmount)
                            {
                                string msg1 =
                                    MyConstants.FareCantBeGreaterThan +
                                    driver.ChargeMaxSwipeAmount.ToString("$#,###.##");
                                MessageForm f2 = new MessageForm(MyConstants.FareError, msg1);
                                f2.Show();
                                return;
                            }

                            AppInfo.CurrentStep = AppStep.Tolls;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.SelectTip:
                        if (pOkPressed)
                        {
                            // A positive preset tip is stored and goes to Swipe. Zero or less
                            // leaves Gratuity as it was and opens TipOther, where a custom amount
                            // can be typed.
                            amt = SelectTip.Value;
                            AppInfo.CurrentStep = AppStep.TipOther;
                            if (amt > 0)
                            {
                                charge.Gratuity = amt;
                                AppInfo.CurrentStep = AppStep.Swipe;
                            }
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.TipOther:
                        if (!pOkPressed)
                        {
                            AppInfo.ReturnToPreviousStep();
                            break;
                        }
                        // Any keypad value is accepted here, including zero.
                        charge.Gratuity = KeyPad.GetValue();
                        AppInfo.CurrentStep = AppStep.Swipe;
                        break;
                    case AppStep.Signature:
                        // NoRide is set first, so a cancelled signature ends at the idle screen.
                        // On OK the card is charged and refresh is cleared, so this method does
                        // not redisplay while the charge runs.
                        AppInfo.CurrentStep = AppStep.NoRide;
                        if (pOkPressed)
                        {
                            AppStart.ShowPleaseWait();
                            AppStart.ChargeInfo.ChargeCard();
                            refresh = false;
                        }
                        break;
                    case AppStep.Swipe:
                        if (!pOkPressed)
                        {
                            AppInfo.ReturnToPreviousStep();
                            break;
                        }

                        // A signature is required when the total reaches the threshold. With
                        // SignatureRequiredAmt at 25, a total of 25.00 goes to Signature and 24.99
                        // is charged at once.
                        if (charge.TotalCharge >= AppStart.MyDriverInfo.SignatureRequiredAmt)
                        {
                            AppInfo.CurrentStep = AppStep.Signature;
                        }
                        else
                        {
                            AppStart.ShowPleaseWait();
                            AppStart.ChargeInfo.ChargeCard();
                            refresh = false;
                        }
                        break;
                    case AppStep.Passengers:
                        // This case ignores pOkPressed. An empty entry counts as 0 and is rejected
                        // the same way as a typed zero.
                        charge.Passengers = StringUtils.IsNullOrEmpty(KeyPad.Value) ? 0 : Convert.ToInt32(KeyPad.Value);
                        if (charge.Passengers == 0)
                        {
                            MessageForm f = new MessageForm(MyConstants.PassengerError, MyConstants.PassengerCountIsMissing);
                            f.Show();
                            return;
                        }

                        AppInfo.ReturnToPreviousStep();
                        break;
                    case AppStep.DownLoadNewVersion:
                        if (!pOkPressed)
                        {
                            // Cancel on the optional notice: the idle screen, without the download.
                            AppInfo.CurrentStep = AppStep.ChargeYourRide;
                            break;
                        }
                        // OK on either version notice starts the download; refresh stays set.
                        AppStart.DownloadNewVersion();
                        break;
                    case AppStep.ChargeListMenu:
                        if (!pOkPressed)
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.ChargeDeclined:
                        if (!pOkPressed)
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.Login:
                        break;
                    case AppStep.ConfirmTotal:
                        if (!pOkPressed)
                        {
                            // Cancelling steps back twice when the first step back lands on Swipe.
                            // Otherwise DisplayStep's Swipe case could send the flow straight back
                            // to ConfirmTotal when no reader is present or the swipe limit is used
                            // up.
                            AppInfo.ReturnToPreviousStep();
                            if (AppInfo.CurrentStep == AppStep.Swipe)
                                AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.NoRide:
                        break;
                    case AppStep.ChargeYourRide:
                        break;
                    case AppStep.RideEnded:
                        // The tip screen follows the ride-ended screen whichever button was
                        // pressed.
                        AppInfo.CurrentStep = AppStep.SelectTip;
                        break;
                    case AppStep.ChargeApproved:
                        // NoRide is shown here directly, and refresh is cleared so it is not shown
                        // a second time at the end.
                        AppInfo.CurrentStep = AppStep.NoRide;
                        AppStart.DisplayStep();
                        refresh = false;
                        break;
                    case AppStep.EndApp:
                        break;
                    case AppStep.ReceiptToSMS:
                        if (pOkPressed)
                        {
                            // The phone number is stored on TextMsgCell. Fewer than 10 characters
                            // is rejected, and the keypad limit of 10 makes exactly 10 the only
                            // accepted length. The receipt is tied to the approved charge's
                            // VoucherNo. Cancel returns to ChargeApproved.
                            charge.TextMsgCell = KeyPad.Value;
                            if (charge.TextMsgCell.Length < 10)
                            {
                                MessageForm f = new MessageForm(MyConstants.ReceiptCaption, MyConstants.InvalidReceiptPhone);
                                f.Show();
                                return;
                            }
                            new ReceiptRequestInfo
                            {
                                TransNo = AppStart.ChargeResult.VoucherNo,
                                ReceiptTo = charge.TextMsgCell
                            }.SendReceipt();
                            AppInfo.CurrentStep = AppStep.ReceiptSent;
                            break;
                        }
                        AppInfo.CurrentStep = AppStep.ChargeApproved;
                        break;
                    case AppStep.ReceiptToEMail:
                        if (pOkPressed)
                        {
                            // The e-mail address is also stored on TextMsgCell and must pass
                            // StringUtils.IsEmail before the receipt is sent.
                            charge.TextMsgCell = DataEntry.Value;
                            if (!StringUtils.IsEmail(charge.TextMsgCell))
                            {
                                MessageForm f = new MessageForm(MyConstants.ReceiptCaption, MyConstants.InvalidReceiptEMail);
                                f.Show();
                                return;
                            }
                            new ReceiptRequestInfo
                            {
                                TransNo = AppStart.ChargeResult.VoucherNo,
                                ReceiptTo = charge.TextMsgCell
                            }.SendReceipt();
                            AppInfo.CurrentStep = AppStep.ReceiptSent;
                        }
                        else
                        {
                            AppInfo.CurrentStep = AppStep.ChargeApproved;
                        }
                        break;
                    case AppStep.ReceiptSent:
                        break;
                    case AppStep.BillingZip:
                        break;
                    case AppStep.CardNumber:
                        if (pOkPressed)
                        {
                            String cardNo = KeyPad.Value;
                            // This prefix test uses the default StartsWith comparison. An Amex
                            // number needs exactly 15 digits and any other card 16, so a 16-digit
                            // Amex number is rejected.
                            int cardLength = cardNo.StartsWith(MyConstants.AmexCardPrefix) ? 15 : 16;
                            if (cardNo.Length == cardLength)
                            {
                                charge.CardNo = cardNo;
                                AppInfo.CurrentStep = AppStep.CardExpiry;
                            }
                            else
                            {
                                MessageForm f2 = new MessageForm(MyConstants.InvalidCardCaption, MyConstants.InvalidCardLength);
                                f2.Show();
                                return;
                            }
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.CardExpiry:
                        String exp = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // For an entry shorter than 4 characters, the error message gives an
                            // example year two years ahead, both as two digits and in full.
                            if (exp.Length < 4)
                            {
                                string exampleYear = DateTime.Today.AddYears(2).Year.ToString();
                                MessageForm f0 = new MessageForm(MyConstants.InvalidExpiryCaption,
                                                                 String.Format(MyConstants.InvalidExpiryFormat,
                                                                               StringUtils.Right(exampleYear, 2), exampleYear));
                                f0.Show();
                                return;
                            }

                            // The first two characters are the month and the last two the year;
                            // FillCardExpMonth and FillCardExpYear decide validity and supply the
                            // error text.
                            if (!charge.FillCardExpMonth(Convert.ToInt32(StringUtils.Left(exp, 2))))
                            {
                                MessageForm f1 = new MessageForm(MyConstants.InvalidExpiryMonthCaption,
                                                                 charge.ErrorMsg);
                                f1.Show();
                                return;
                            }

                            if (!charge.FillCardExpYear(Convert.ToInt32(StringUtils.Right(exp, 2))))
                            {
                                MessageForm f2 = new MessageForm(MyConstants.InvalidExpiryYearCaption,
                                                                 charge.ErrorMsg);
                                f2.Show();
                                return;
                            }

                            AppInfo.CurrentStep = AppStep.CardCVV;
                        }
                        else
                        {
                            // Cancel goes back to card number entry explicitly, rather than
                            // through ReturnToPreviousStep.
                            AppInfo.CurrentStep = AppStep.CardNumber;
                        }
                        break;
                    case AppStep.CardCVV:
                        String cvv = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // Amex cards need exactly 4 CVV digits and other cards exactly 3,
                            // matching the keypad length set in DisplayStep.
                            bool isAmex = charge.CardNo.StartsWith(MyConstants.AmexCardPrefix);
                            if (isAmex && cvv.Length != 4)
                            {
                                MessageForm f = new MessageForm(MyConstants.InvalidCVVCaption, MyConstants.InvalidAmexCVVLength);
                                f.Show();
                                return;
                            }

                            if (!isAmex && cvv.Length != 3)
                            {
                                MessageForm f = new MessageForm(MyConstants.InvalidCVVCaption, MyConstants.InvalidCVVLength);
                                f.Show();
                                return;
                            }

                            charge.CVV = cvv;
                            // A keyed card with no reader present is sent to BillingZip when
                            // PassengerVerificationAmt is above zero and the total exceeds it; for
                            // example, a threshold of 100 triggers on 100.01. ProcessStep's
                            // BillingZip case does nothing with the answer.
                            if ((AppStart.RenveDexReaderController == null || !AppStart.RenveDexReaderController.IsDevicePresent) &&
                                driver.PassengerVerificationAmt > 0 &&
                                charge.TotalCharge > driver.PassengerVerificationAmt)
                            {
                                AppInfo.CurrentStep = AppStep.BillingZip;
                                MessageForm f = new MessageForm(MyConstants.PassengerVerificationCaption,
                                                                MyConstants.PassengerVerificationRequired);
                                f.Show();
                                return;
                            }

                            // Same signature threshold as the Swipe case: at or above it goes to
                            // Signature, below it charges at once.
                            if (charge.TotalCharge >= AppStart.MyDriverInfo.SignatureRequiredAmt)
                            {
                                AppInfo.CurrentStep = AppStep.Signature;
                            }
                            else
                            {
                                AppStart.ShowPleaseWait();
                                AppStart.ChargeInfo.ChargeCard();
                                refresh = false;
                            }
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.ValidateVoucherByCardNo:
                        String cardNo1 = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // At least 4 characters are required. The card digits are saved and
                            // the shared voucher request is validated on a separate thread, and
                            // refresh is cleared so the flow does not move on while that runs.
                            if (cardNo1.Length >= 4)
                            {
                                refresh = false;
                                RunInBackground(() =>
                                {
                                    charge.CardNo = cardNo1;
                                    _validateVoucherRequest.CardNo = cardNo1;
                                    _validateVoucherRequest.ValidateVoucher();
                                });
                            }
                            else
                            {
                                MessageForm f = new MessageForm(MyConstants.InvalidVoucherCardCaption, MyConstants.InvalidVoucherCardNo);
                                f.Show();
                                return;
                            }
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.Barcode:
                        break;
                    case AppStep.BankDepositCheckPreview:
                        break;

                    case AppStep.BankDepositPayout:
                        break;

                    case AppStep.BankDeposit:
                        // OK or cancel, the bank deposit form is opened again with ProfileComplete
                        // passed in.
                        BankDeposit f4 = new BankDeposit(AppStep.ProfileComplete);
                        f4.Show();
                        break;
                    case AppStep.BankAcctNo:
                        String bankAcctNo = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // Only an empty account number is rejected here; the confirm step then
                            // compares the retyped value exactly.
                            if (StringUtils.IsNullOrEmpty(bankAcctNo))
                            {
                                String msg1 = "The bank account number is missing.";
                                MessageForm f1 = new MessageForm(MyConstants.BankAcctCaption, msg1);
                                f1.Show();
                                return;
                            }
                            AppStart.NewDriverProfile.BankAcctNo = bankAcctNo;
                            AppInfo.CurrentStep = AppStep.BankAcctNoConfirm;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.BankAcctNoConfirm:
                        String confirmAcctNo = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // A mismatch sends the driver back to account number entry, rather
                            // than letting them retype the confirmation.
                            if (confirmAcctNo != AppStart.NewDriverProfile.BankAcctNo)
                            {
                                String msg1 = "The bank account numbers do not match.  Please try again.";
                                MessageForm f1 = new MessageForm(MyConstants.BankAcctCaption, msg1);
                                f1.Show();
                                AppInfo.CurrentStep = AppStep.BankAcctNo;
                                return;
                            }
                            // Bank setup order: routing, confirm routing, account number, confirm
                            // account number, holder name, then the deposit screen.
                            AppInfo.CurrentStep = AppStep.BankHolder;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.BankHolder:
                        String bankHolder = DataEntry.Value;
                        if (pOkPressed)
                        {
                            if (StringUtils.IsNullOrEmpty(bankHolder))
                            {
                                String msg1 = "The account holder's name is missing.";
                                MessageForm f1 = new MessageForm(MyConstants.BankHolderCaption, msg1);
                                f1.Show();
                                return;
                            }
                            AppStart.NewDriverProfile.BankHolder = bankHolder;
                            AppInfo.CurrentStep = AppStep.BankDeposit;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.BankRouting:
                        String bankAcctRouting = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // Fewer than 9 digits is rejected; with the 9-digit keypad limit,
                            // exactly 9 is the only accepted length.
                            if (bankAcctRouting.Length < 9)
                            {
                                String msg1 = "The Routing (ABA) Number is too short.  Please try again.";
                                MessageForm f1 = new MessageForm(MyConstants.BankRoutingCaption, msg1);
                                f1.Show();
                                return;
                            }

                            AppStart.NewDriverProfile.BankRouting = bankAcctRouting;

                            AppInfo.CurrentStep = AppStep.BankRoutingConfirm;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.BankRoutingConfirm:
                        String confirmAcctRouting = KeyPad.Value;
                        if (pOkPressed)
                        {
                            // A routing mismatch returns to routing entry; a match moves on to the
                            // account number.
                            if (confirmAcctRouting != AppStart.NewDriverProfile.BankRouting)
                            {
                                String msg1 = "The routing numbers do not match.  Please try again.";
                                MessageForm f1 = new MessageForm(MyConstants.BankRoutingCaption, msg1);
                                f1.Show();
                                AppInfo.CurrentStep = AppStep.BankRouting;
                                return;
                            }
                            AppInfo.CurrentStep = AppStep.BankAcctNo;
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;
                    case AppStep.ProfileComplete:
                        break;

                    case AppStep.FundPayCardConfirmation:
                        // Funding is blocked for 60 seconds after the last request, whichever
                        // button is pressed. For example, 45 seconds after a funding the message
                        // is shown and the step stays. The time is stamped before the request, so
                        // a second OK within the minute is refused.
                        TimeSpan sinceLastFunding = DateTime.Now.Subtract(AppStart.LastPayCardFundedTime);
                        if (sinceLastFunding.TotalSeconds < 60)
                        {
                            MessageForm f = new MessageForm(MyConstants.PayCardFundingCaption, MyConstants.PayCardFundedRecently);
                            f.Show();
                            return;
                        }

                        if (pOkPressed)
                        {
                            AppStart.LastPayCardFundedTime = DateTime.Now;
                            AppStart.ShowPleaseWait();
                            AppStart.GetLoginInfo().RequestFunding();
                        }
                        else
                        {
                            AppInfo.ReturnToPreviousStep();
                        }
                        break;

                    case AppStep.FundPayCard:
                        break;

                    case AppStep.FundPayCardDelayed:
                        break;

                    case AppStep.WorkingCity:
                        break;

                    case AppStep.TrainingManual:
                        AppInfo.ReturnToPreviousStep();
                        break;

                    case AppStep.NoAction:
                        break;
                }

                // Cleared where a charge or a background validation is started, or the new step is already shown.
                if (refresh)
                    AppStart.DisplayStep();
            }
            catch (Exception ex)
            {
                MessageForm f = new MessageForm(MyConstants.ProcessStepErrorCaption,
                                                String.Format(MyConstants.ProcessStepErrorFormat, currentStep, ex.Message));
                f.Show();
            }
        }

        /// <summary>
        /// Shows the wait progress and starts the delegate on a new thread without waiting for it;
        /// anything that follows the work must be done by the delegate itself.
        /// </summary>
        private static void RunInBackground(ThreadStart threadStart)
        {
            AppStart.ShowWaitProgress();
            Thread myThread = new Thread(threadStart);
            myThread.Start();
        }
        #endregion

        /// <summary>
        /// Shows the no-signal message and steps back, so the step that could not be displayed does
        /// not stay current.
        /// </summary>
        private static void ShowNoPhoneSignal()
        {
            MessageForm messageForm = new MessageForm(MyConstants.ELROTIXMessage, MyConstants.NoPhoneSignalIsDetected);
            messageForm.Show(false);
            AppInfo.ReturnToPreviousStep();
        }

        /// <summary>
        /// The mandatory notice uses the same DownLoadNewVersion step as the optional one, so
        /// ProcessStep treats OK as download and cancel as a return to the idle screen for both.
        /// </summary>
        private static void ShowMustDownloadNewVersion()
        {
            AppInfo.CurrentStep = AppStep.DownLoadNewVersion;
            MessageForm f = new MessageForm(AppStart.AppName, MyConstants.MustDownLoadNewVersion, false, true);
            f.Show(true);
        }
    }
}
