/*
 * Enumerates keypad input modes; None is zero, so it is the default.
 */
namespace GallaBex.Enums
{
	public enum KeyPadType
	{
		None,
		Currency,
		Number,
		PhoneNo,
		Text,
		Email,
		ProperCase,
		Decimal
	}
}
