/*
 * Numbers the two voided-check picture activities explicitly, starting at one rather than zero.
 */
namespace GallaBex.Enums
{
	public enum ActivityEnum
	{
		VoidedCheckPicture = 1,
		VoidedCheckPictureBankDeposit = 2
	}
}
