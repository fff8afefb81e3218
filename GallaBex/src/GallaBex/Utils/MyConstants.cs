/*
 * Holds the fixed text the screens show, grouped by step: device and vehicle setup, fares and
 * extras, card entry, receipts, kiosk vouchers, bank deposit and pay card. Most prompts come
 * paired with a short explanation line and a caption and message for the error shown when the
 * entry fails. Several are format strings whose placeholders are filled where they are used.
 */
namespace GallaBex.Utils
{
    /// <summary>
    /// The texts of the driver's screens and messages.
    /// </summary>
    public static class MyConstants
    {
        /// <summary>
        /// This is a separate constant from AppStart.AppName, so changing one does not change the
        /// other.
        /// </summary>
        public const string AppName = "GallaBex";
        public const string AmexCardPrefix = "3";
        public const string ELROTIXMessage = "Message";
        public const string ErrorCaption = "Error";
        public const string ProcessStepErrorCaption = "Unexpected Error";
        /// <summary>
        /// For example, "Swipe" and "timeout" give "Step Swipe: timeout".
        /// </summary>
        public const string ProcessStepErrorFormat = "Step {0}: {1}";

        public const string EnterDevicePhoneNo = "Enter This Tablet's Phone Number";
        public const string DevicePhoneNoExplanation = "The 10 digit phone number of this tablet";
        public const string InvalidPhoneNoLen = "The phone number must have 10 digits.";
        public const string InvalidDevicePhoneNo = "Please enter this tablet's phone number.";
        public const string NoPhoneSignalIsDetected = "No phone signal is detected. Please try again when the tablet has a signal.";
        public const string EnterVehicleNo = "Enter Vehicle Number";
        public const string EnterMedallionNo = "Enter Medallion Number";
        public const string VehicleCaption = "Vehicle";
        /// <summary>
        /// {0} is the wording of what is missing, placed between "Please" and the full stop.
        /// </summary>
        public const string VehicleNoMissingFormat = "Please {0}.";

        public const string NewVersionAvailable = "A new version of the app is available. Download it now?";
        public const string MustDownLoadNewVersion = "This version of the app is no longer supported. Please download the new version.";
        public const string TrainingManualCaption = "Driver Training";

        public const string EnterMeteredFare = "Enter Metered Fare";
        public const string MeteredFareExplanation = "The fare shown on the meter";
        public const string FareError = "Fare";
        public const string FareIsMissing = "Please enter the fare.";
        /// <summary>
        /// The trailing space lets an amount be appended directly, as in "The minimum fare for a
        /// trip is $2.50".
        /// </summary>
        public const string MinFareForTripIs = "The minimum fare for a trip is ";
        public const string FareCantBeGreaterThan = "The fare can't be greater than ";
        public const string EnterFlatRateFare = "Enter Flat Rate Fare";
        public const string FlatRateFareExplanation = "The flat rate agreed with the passenger";
        public const string EnterVoucherFlatRateFare = "Enter Voucher Flat Rate Fare";
        public const string VoucherFlatRateExplanation = "The flat rate fare of the kiosk voucher";
        public const string FlatRateError = "Flat Rate";
        public const string FlatRateIsMissing = "Please enter the flat rate fare.";
        public const string MinFlatRateIs = "The minimum flat rate is ";
        public const string FlatRateCantBeGreaterThan = "The flat rate can't be greater than ";
        public const string EnterTollAmount = "Enter Tolls";
        public const string TollsExplanation = "Tolls paid during the trip, if any";
        public const string EnterTipAmount = "Enter Tip Amount";
        public const string AllowTipGreaterThen100 = "Tips over $100 are allowed";
        public const string EnterPassengerCount = "Enter Number of Passengers";
        public const string PassengerCountExplanation = "How many passengers rode";
        public const string PassengerError = "Passengers";
        public const string PassengerCountIsMissing = "Please enter the number of passengers.";
        public const string PassengerVerificationCaption = "Passenger Verification";
        public const string PassengerVerificationRequired = "This amount needs the passenger's billing ZIP code.";

        public const string EnterCardNo = "Enter Card Number";
        public const string SwipeCardExplanation = "Key in the card number";
        public const string InvalidCardCaption = "Card Number";
        /// <summary>
        /// The length rule the card entry message states: 16 digits, with 15 for one card brand.
        /// </summary>
        public const string InvalidCardLength = "The card number must have 16 digits (15 for American Express).";
        public const string EnterCardExpiration = "Enter Expiration (MMYY)";
        public const string CardExpireExplanation = "The month and year on the card";
        /// <summary>
        /// AppStart's swipe handler uses this caption when the month or year read from the card
        /// fails.
        /// </summary>
        public const string InvalidExpiryCaption = "Expiration";
        /// <summary>
        /// {0} fills the year digits that follow the month 12 in the example, and {1} the year that
        /// follows "December".
        /// </summary>
        public const string InvalidExpiryFormat = "Enter the month and year as MMYY, e.g. 12{0} for December {1}.";
        public const string InvalidExpiryMonthCaption = "Expiration Month";
        public const string InvalidExpiryYearCaption = "Expiration Year";
        public const string EnterCardVerificationCode = "Enter CVV";
        public const string PleaseEnterCardVerificationCodeOnBackOfCard = "The code on the back of the card";
        public const string InvalidCVVCaption = "CVV";
        /// <summary>
        /// The two CVV messages state the lengths shown to the driver: 3 digits in general and 4
        /// for the other brand.
        /// </summary>
        public const string InvalidCVVLength = "The CVV must have 3 digits.";
        public const string InvalidAmexCVVLength = "The American Express CVV must have 4 digits.";

        public const string ReceiptCaption = "Receipt";
        public const string EnterReceiptPhone = "Enter Passenger's Cell Number";
        public const string ReceiptViaSmsExplanation = "The receipt is sent by text message";
        public const string InvalidReceiptPhone = "The cell number must have 10 digits.";
        public const string EnterReceiptEMail = "Enter Passenger's E-Mail";
        public const string InvalidReceiptEMail = "Please enter a valid e-mail address.";

        public const string EnterKioskTransactionNo = "Enter Kiosk Transaction Number";
        /// <summary>
        /// This explanation under the kiosk prompt states the same 6 or 12 character rule as the
        /// error message below it.
        /// </summary>
        public const string EnterKioskVoucher = "6 or 12 letters and digits";
        public const string InvalidKioskVoucherLength = "The kiosk transaction number must have 6 or 12 characters.";
        public const string EnterLast4OfCard = "Enter Last 4 Digits of Card";
        public const string EnterLast4OfCardExplanation = "The card used at the kiosk";
        public const string InvalidVoucherCardCaption = "Card Digits";
        public const string InvalidVoucherCardNo = "Please enter the last 4 digits of the card.";

        public const string BankDepositCaption = "Bank Deposit";
        public const string EnterBankRouting = "Enter Routing (ABA) Number";
        public const string ConfirmBankRouting = "Confirm Routing (ABA) Number";
        public const string BankRoutingCaption = "Routing Number";
        public const string EnterBankAcctNo = "Enter Account Number";
        public const string ConfirmBankAcctNo = "Confirm Account Number";
        public const string BankAcctCaption = "Account Number";
        public const string EnterBankHolder = "Account holder's name";
        public const string BankHolderCaption = "Account Holder";
        public const string BankDepositPayoutCaption = "Bank Deposit";
        /// <summary>
        /// The header ends in a line break, so a payout line built from BankDepositPayoutFormat
        /// starts on a new line.
        /// </summary>
        public const string BankDepositPayoutHeader = "Your bank information has been saved.\r\n";
        /// <summary>
        /// {0} is filled with further payout detail where the message is shown.
        /// </summary>
        public const string BankDepositPayoutFormat = "Payouts will be deposited to your account. {0}";

        public const string PayCardFundingCaption = "Pay Card";
        /// <summary>
        /// Shown when a pay card is funded again less than a minute after the previous funding.
        /// </summary>
        public const string PayCardFundedRecently = "Your pay card was funded less than a minute ago. Please wait before funding it again.";
    }
}
