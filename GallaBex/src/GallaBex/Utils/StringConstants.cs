namespace GallaBex.Utils
{
    /// <summary>
    /// The texts of the voided-check picture screens.
    /// </summary>
    public static class StringConstants
    {
        public const string NoCameraPresentMessageTitle = "Voided Check";
        public const string NoCameraPresentMessageBody = "This tablet has no camera. Please send a voided check to the office.";
        public const string PhotoOfBankInformationMessage1 = "Check that the routing and account numbers can be read, then press OK.";
    }

    /// <summary>
    /// Number formats of amounts.
    /// </summary>
    public static class Constants
    {
        public const string CURRENCY_FORMAT = "$#,##0.00";
        public const string CURRENCY_FORMAT_INTEGER = "$#,##0";
    }

    /// <summary>
    /// Settings: the host that serves the new version, and the admin code of a tablet whose
    /// driver has none (none unless the launch sets ADMIN_CODE).
    /// </summary>
    public static class Common
    {
        public static string IP_ADDRESS = "downloads.rideservice.example";
        public static string ADMIN_CODE;
    }
}
