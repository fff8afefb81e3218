/*
 * Lists the steps of the app's flow, from startup and login through charging, receipts, bank
 * deposit setup and pay card funding.
 */
namespace GallaBex.Enums
{
	public enum AppStep
	{
		/// <summary>
		/// Being first, AppStartUp has value zero and is the default for an unset AppStep.
		/// </summary>
		AppStartUp,
		EndApp,
		NoAction,
		Login,
		NoRide,
		Configuration,
		FlatRate,
		SelectTip,
		ChargeDeclined,
		ChargeApproved,
		TipOther,
		Swipe,
		Signature,
		ChargeYourRide,
		RideEnded,
		Tolls,
		Passengers,
		Admin,
		CarNo,
		ReceiptToEMail,
		ReceiptToSMS,
		ReceiptSent,
		CardNumber,
		CardExpiry,
		CardCVV,
		BillingZip,
		ConfirmTotal,
		ChargeListMenu,
		KioskVoucher,
		ValidateVoucherByCardNo,
		BankRouting,
		BankRoutingConfirm,
		BankAcctNo,
		BankAcctNoConfirm,
		BankHolder,
		BankDeposit,
		ProfileComplete,
		BankDepositCheckPreview,
		BankDepositPayout,
		TrainingManual,
		EnterDestination,
		DownLoadNewVersion,
		DevicePhoneNo,
		FundPayCard,
		FundPayCardConfirmation,
		WorkingCity,
		FundPayCardDelayed,
		Fare,
		Barcode,
		ChargeSwipe,
		/// <summary>
		/// Values are implicit and follow declaration order, so inserting a member renumbers every
		/// member after it.
		/// </summary>
		ChargeManual
	}
}
