/*
 * Holds the fixed pieces from which a transactions page can be assembled as HTML: a document head
 * with styles, a table whose heading and rows are placeholders to be replaced, a closing footer,
 * and format strings for the summary lines.
 */
namespace GallaBex.Utils
{
    /// <summary>
    /// The parts of the transactions page: styles, the table, its placeholders and headings.
    /// </summary>
    public static class CommonAppTextStrings
    {
        /// <summary>
        /// TRVOUCHERS sits in TABLEHEADER's heading cell, and TRRESULTSLIST makes up the whole row
        /// template, so each is replaced with real text when the page is built.
        /// </summary>
        public const string TRVOUCHERS = "[TRVOUCHERS]";
        public const string TRRESULTSLIST = "[TRRESULTSLIST]";
        public const string TRVOUCHERLISTSEP = "<br />";
        public const string AMOUNTSYMBOL = "$";
        /// <summary>
        /// A .NET custom numeric format: for example, 1234.5 becomes "$1,234.50".
        /// </summary>
        public const string AMOUNTFORMAT = "$#,##0.00";

        public const string HTMLHEADER = "<!DOCTYPE html>";
        /// <summary>
        /// This opens a style element without closing it. MASTERSTYLE1 is bare CSS that fits inside
        /// it, while the other style constants carry their own style tags.
        /// </summary>
        public const string HTMLSTYLEHEADER = "<!DOCTYPE html><html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\"><style>";
        public const string MASTERSTYLE1 = "body { font-size: 20px; font-weight: bold; } ";
        public const string MASTERSTYLE2 = "<style>.whitebkg { border: 2px solid black; }</style>";
        public const string MASTERSTYLE3 = "<style>td { padding: 6px; }</style>";
        public const string CSSSTYLE2 = "<style>table { border-collapse: collapse; width: 100%; }</style>";
        public const string CSSSTYLE3 = "<style>td { border-bottom: 1px solid gray; }</style>";
        public const string CSSSTYLE4 = "<style>p { margin: 4px 0; }</style>";
        public const string CSSSTYLE5 = "<style>b { font-size: 22px; }</style>";
        public const string PAYCARDSTYLE1 = "<style>.paycard { color: darkgreen; }</style>";
        public const string PAYCARDSTYLE2 = "<style>.paycard b { font-size: 24px; }</style>";

        /// <summary>
        /// These are joined at compile time, so TABLEHEADER always contains the TRVOUCHERS
        /// placeholder.
        /// </summary>
        public const string TABLEHEADER = "<table><tr><th colspan='2'>" + TRVOUCHERS + "</th></tr>";
        public const string sTABLEROW = TRRESULTSLIST;
        public const string TABLEEND = "</table>";
        public const string HTMLFOOTER = "</body></html>";

        /// <summary>
        /// Used with string.Format: for example, 5 and 2 give "Transactions: 5 (Unpaid: 2)".
        /// </summary>
        public const string TRVOUCHERSTOTALSYNTAX = "Transactions: {0} (Unpaid: {1})";
        public const string TRVOUCHERSSYNTAX = "Unpaid Transactions: {0} (Swiped: {1})";
        public const string PAIDVOUCHERSSYNTAX = "Paid Transactions: {0}";
        public const string MASTERVOUCHERSSYNTAX = "Master Voucher Transactions: {0} Total: {1}";
        public const string MASTERVOUCHERCOUNTSYNTAX = "Master Vouchers: {0}";
        public const string MANUALVOUCHERSSYNTAX = "Manual Transactions: {0}";
    }
}
