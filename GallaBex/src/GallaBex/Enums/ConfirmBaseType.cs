/*
 * Enumerates fee, fare, tip, total and voucher kinds; Tolls is zero, the default.
 */
namespace GallaBex.Enums
{
	public enum ConfirmBaseType
	{
		Tolls,
		WaitTime,
		Airport,
		Drop,
		Booking,
		MiscFee,
		Fare,
		Tip,
		Total,
		Passengers,
		ServiceFee,
		VoucherNo
	}
}
