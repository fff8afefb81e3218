/*
 * Turns '|'-separated transaction strings held in its properties into HTML pages for an in-app
 * browser view. The two public builders assemble a list of style and table-template fragments and
 * hand it to the private generators. Those generators join the fragments, replace the
 * TRRESULTSLIST placeholder with one table row per entry and return a StringBuilder. The public
 * builders then fill the TRVOUCHERS placeholder in each section with a count heading and join the
 * sections into one page. GetResultAsHTML clears Trans when unpaid transactions are hidden, so
 * later calls also see it empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvoDex;
using Android.Views;
using LanvoDex.Banking;

namespace GallaBex.Utils
{
    [Serializable]
    public class TransListResult
    {
        public string ErrorMsg { get; set; }
        /// <summary>
        /// Each transaction string holds entries separated by '|'. Within an entry, '*' is later
        /// turned into the list separator. Null or empty strings count as zero entries.
        /// </summary>
        public string PaidTrans { get; set; }
        public string Trans { get; set; }
        public string PendingTrans { get; set; }
        public string MasterVoucher { get; set; }
        /// <summary>
        /// When true, the paid section is built from MasterVoucher instead of PaidTrans, and the
        /// headings use the master-voucher formats.
        /// </summary>
        public bool IsMasterVoucher { get; set; }

        /// <summary>
        /// Read only by GetUnPaidResultsAsHTML, which shows swiped and manual entries as separate
        /// sections.
        /// </summary>
        public string UnPaidSwipe { get; set; }
        public string UnPaidManual { get; set; }

        /// <summary>
        /// The page is assembled in this order: the Trans section under HTMLHEADER, then the
        /// pending section, then the paid or master-voucher section, then the closing tags.
        /// </summary>
        public string GetResultAsHTML(bool pShowUnPaidTrans)
        {
            List<string> vHTML = new List<string>();
            // The viewport is ten pixels narrower than the reported browser width; for example,
            // 1080 gives 1070.
            int vWidth = AppInfo.ScreenWidthForBrowser - 10;
            vHTML.Add(string.Format("<!DOCTYPE html><html><head><meta name=\"viewport\" content=\"width={0}, initial-scale=1.0\"><style>", vWidth));
            vHTML.Add("body { font-size: 20px; font-weight: bold; } ");
            vHTML.Add("th { height: 50px; font-size: 24px; } .greenbkg { background-color: lightgreen; } .yellowbkg { background-color: yellow; } .blackbkg { background-color: black; color: white; } .redbkg { background-color: red; } .bluebkg { background - color: lightblue; } .whitebkg{ background-color: white; color: black; font-size: 20px; } .overflow { overflow - x: hidden; }</style></head><body>");
            vHTML.Add(CommonAppTextStrings.CSSSTYLE2);
            vHTML.Add(CommonAppTextStrings.CSSSTYLE3);
            vHTML.Add(CommonAppTextStrings.CSSSTYLE4);
            vHTML.Add(CommonAppTextStrings.CSSSTYLE5);
            // Pay-card styles are added only when the driver has bank info or a pay card.
            if (AppStart.MyDriverInfo.HasBankInfo || AppStart.MyDriverInfo.HasPayCard)
            {
                vHTML.Add(CommonAppTextStrings.PAYCARDSTYLE1);
                vHTML.Add(CommonAppTextStrings.PAYCARDSTYLE2);
            }
            vHTML.Add(CommonAppTextStrings.TABLEHEADER);
            vHTML.Add(CommonAppTextStrings.sTABLEROW);

            if (!pShowUnPaidTrans)
            {
                // This writes back to the property, not a local copy. It empties the unpaid
                // section and its count below, and it stays empty on later calls even with true.
                Trans = "";
            }

            StringBuilder vPaidResult;
            if (IsMasterVoucher)
            {
                vPaidResult = GenHTMLTableWithColoredBoarders(MasterVoucher);
            }
            else
            {
                // The shared fragment list is joined into a new builder on each generator call, so
                // one template list serves the paid, pending and unpaid sections.
                vPaidResult = GenPaidResultsAsHTML(vHTML, PaidTrans);
            }

            StringBuilder vResult2 = new StringBuilder();
            if (!StringUtils.IsNullOrEmpty(PendingTrans))
            {
                vResult2 = GenPaidResultsAsHTML(vHTML, PendingTrans);
            }

            // When Trans is empty, no table is appended, and this section holds only the header
            // text.
            StringBuilder vResult = new StringBuilder(CommonAppTextStrings.HTMLHEADER);
            if (!StringUtils.IsNullOrEmpty(Trans))
            {
                vResult.Append(GenPaidResultsAsHTML(vHTML, Trans));
            }

            // Counts come from splitting on '|'. For example, "a|b|c" gives 3, and a trailing '|'
            // adds one empty entry.
            List<string> vPaidList = new List<string>();
            if (!StringUtils.IsNullOrEmpty(PaidTrans))
            {
                vPaidList = PaidTrans.Split('|').ToList();
            }

            List<string> vTransList = new List<string>();
            if (!StringUtils.IsNullOrEmpty(Trans))
            {
                vTransList = Trans.Split('|').ToList();
            }

            List<string> vPendingList = new List<string>();
            if (!StringUtils.IsNullOrEmpty(PendingTrans))
            {
                vPendingList = PendingTrans.Split('|').ToList();
            }

            List<string> vMastVouchers = new List<string>();
            if (!StringUtils.IsNullOrEmpty(MasterVoucher))
            {
                vMastVouchers = MasterVoucher.Split('|').ToList();
            }

            String vVouchers = "";
            if (pShowUnPaidTrans)
            {
                // The first value is the sum of all three lists, the second the unpaid count. For
                // example, 4 paid, 2 unpaid and 1 pending give 7 and 2.
                vVouchers = string.Format(CommonAppTextStrings.TRVOUCHERSTOTALSYNTAX, vPaidList.Count + vTransList.Count + vPendingList.Count, vTransList.Count);
            }
            else
            {
                vVouchers = string.Format(CommonAppTextStrings.PAIDVOUCHERSSYNTAX, vPaidList.Count);
            }

            if (IsMasterVoucher)
            {
                // Each Trans entry needs at least two ','-separated fields, with a numeric second
                // field once AMOUNTSYMBOL is removed. Otherwise the index or Convert.ToDecimal
                // throws. For example, entries with amounts 12.50 and 7.25 total 19.75.
                decimal vTotal = vTransList.Sum(vTrans => Convert.ToDecimal(vTrans.Split(',')[1].Replace(CommonAppTextStrings.AMOUNTSYMBOL, "")));
                vVouchers = string.Format(CommonAppTextStrings.MASTERVOUCHERSSYNTAX, vTransList.Count, vTotal.ToString(CommonAppTextStrings.AMOUNTFORMAT));
            }

            // StringBuilder.Replace swaps every occurrence of the placeholder, not just the first.
            vResult = vResult.Replace(CommonAppTextStrings.TRVOUCHERS, vVouchers);
            vResult.Append(CommonAppTextStrings.TABLEEND);

            // When PendingTrans is empty, vResult2 is still the empty builder, so the replace
            // finds nothing and nothing is appended.
            vResult2 = vResult2.Replace(CommonAppTextStrings.TRVOUCHERS, string.Format("<p><table style=\"width:100% text-align:center\"><tr><td class =\"greenbkg\"><b>Pending Trans ({0})</b></td></tr></table></p>", vPendingList.Count));
            vResult.Append(vResult2);

            // In master mode with unpaid entries hidden, vVouchers keeps the MASTERVOUCHERSSYNTAX
            // text set above.
            if (IsMasterVoucher)
            {
                if (pShowUnPaidTrans)
                {
                    vVouchers = string.Format(CommonAppTextStrings.MASTERVOUCHERCOUNTSYNTAX, vMastVouchers.Count);
                }
            }
            else
            {
                vVouchers = string.Format("<table style=\"width:100% text-align:center\"><tr><td class =\"greenbkg\"><b>Paid Trans</b></td></tr></table>", vPaidList.Count);
            }

            vPaidResult = vPaidResult.Replace(CommonAppTextStrings.TRVOUCHERS, vVouchers);
            vResult.Append(vPaidResult);

            vResult.Append("</body></html>");
            return vResult.ToString();
        }

        /// <summary>
        /// This joins the fragments with no separator. Empty input just removes the TRRESULTSLIST
        /// placeholder. Otherwise each '|' entry becomes a green two-column row. For example,
        /// "A*B|C" gives two rows: A, the separator and B, then C.
        /// </summary>
        private StringBuilder GenPaidResultsAsHTML(List<string> pHTML, String winTrans)
        {
            StringBuilder vHTML = new StringBuilder(string.Join("", pHTML));

            if (StringUtils.IsNullOrEmpty(winTrans))
            {
                vHTML = vHTML.Replace(CommonAppTextStrings.TRRESULTSLIST, "");
                return vHTML;
            }
            else
            {
                // The '*' replacement runs before the split, so starred parts stay inside one row.
                winTrans = winTrans.Replace("*", CommonAppTextStrings.TRVOUCHERLISTSEP);
                String[] vWins = winTrans.Split('|');
                List<string> vWs = new List<string>();
                foreach (var v in vWins)
                {
                    vWs.Add(string.Format("<tr><td colspan='2' class ='greenbkg'><b>{0}</b></td></tr>", v));
                }
                vHTML = vHTML.Replace(CommonAppTextStrings.TRRESULTSLIST, String.Join("", vWs));
                return vHTML;
            }
        }

        /// <summary>
        /// This builds its own template with the master styles instead of taking the caller's list.
        /// AppendLine puts a newline after each fragment. Rows are single-column with the white
        /// class.
        /// </summary>
        private StringBuilder GenHTMLTableWithColoredBoarders(String winTrans)
        {
            StringBuilder vHTML = new StringBuilder();
            vHTML.AppendLine(CommonAppTextStrings.HTMLSTYLEHEADER);
            vHTML.AppendLine(CommonAppTextStrings.MASTERSTYLE1);
            vHTML.AppendLine("th { height: 50px; font-size: 24px; } .greenbkg { background-color: lightgreen; } .yellowbkg { background-color: yellow; } .blackbkg { background-color: black; color: white; } .redbkg { background-color: red; } .bluebkg { background - color: lightblue; } .whitebkg{ background-color: white; color: black; font-size: 20px; } .overflow { overflow - x: hidden; }</style></head><body>");
            vHTML.AppendLine(CommonAppTextStrings.CSSSTYLE2);
            vHTML.AppendLine(CommonAppTextStrings.MASTERSTYLE2);
            vHTML.AppendLine(CommonAppTextStrings.CSSSTYLE3);
            vHTML.AppendLine(CommonAppTextStrings.MASTERSTYLE3);
            vHTML.AppendLine(CommonAppTextStrings.TABLEHEADER);
            vHTML.AppendLine(CommonAppTextStrings.sTABLEROW);

            if (StringUtils.IsNullOrEmpty(winTrans))
            {
                vHTML = vHTML.Replace(CommonAppTextStrings.TRRESULTSLIST, "");
                return vHTML;
            }
            else
            {
                winTrans = winTrans.Replace("*", CommonAppTextStrings.TRVOUCHERLISTSEP);
                String[] vWins = winTrans.Split('|');
                List<string> vWs = new List<string>();
                foreach (var v in vWins)
                {
                    vWs.Add(string.Format("<tr><td class ='whitebkg'><b>{0}</b></td></tr>", v));
                }
                vHTML = vHTML.Replace(CommonAppTextStrings.TRRESULTSLIST, String.Join("", vWs));
                return vHTML;
            }
        }

        /// <summary>
        /// The page is the swipe section with its header, followed by the manual section. Pay-card
        /// styles are always included here.
        /// </summary>
        public string GetUnPaidResultsAsHTML()
        {
            List<string> vHTML = new List<string>();
            vHTML.Add(CommonAppTextStrings.HTMLSTYLEHEADER);
            vHTML.Add("body { font-size: 20px; font-weight: bold; } ");
            vHTML.Add("th { height: 50px; font-size: 24px; } .greenbkg { background-color: lightgreen; } .yellowbkg { background-color: yellow; } .blackbkg { background-color: black; color: white; } .redbkg { background-color: red; } .bluebkg { background - color: lightblue; } .whitebkg{ background-color: white; color: black; font-size: 20px; } .overflow { overflow - x: hidden; }</style></head><body>");
            vHTML.Add(CommonAppTextStrings.CSSSTYLE2);
            vHTML.Add(CommonAppTextStrings.CSSSTYLE3);
            vHTML.Add(CommonAppTextStrings.CSSSTYLE4);
            vHTML.Add(CommonAppTextStrings.CSSSTYLE5);
            vHTML.Add(CommonAppTextStrings.PAYCARDSTYLE1);
            vHTML.Add(CommonAppTextStrings.PAYCARDSTYLE2);
            vHTML.Add(CommonAppTextStrings.TABLEHEADER);
            vHTML.Add(CommonAppTextStrings.sTABLEROW);
            StringBuilder vManResult = GenPaidResultsAsHTML(vHTML, UnPaidManual);
            // HTMLHEADER is inserted only after the manual section has been generated, so only the
            // swipe section that follows carries the header.
            vHTML.Insert(0, CommonAppTextStrings.HTMLHEADER);
            StringBuilder vResult = GenPaidResultsAsHTML(vHTML, UnPaidSwipe);

            int vSwipeCount = 0;
            if (!StringUtils.IsNullOrEmpty(UnPaidSwipe))
            {
                vSwipeCount = UnPaidSwipe.Split('|').ToList().Count;
            }

            int vManCount = 0;
            if (!StringUtils.IsNullOrEmpty(UnPaidManual))
            {
                vManCount = UnPaidManual.Split('|').ToList().Count;
            }

            int vTotalCount = 0;

            // vTotalCount adds nothing, so the first value is swipe plus manual. For example, 3
            // swipe and 2 manual give 5 and 3.
            string vTrVouchers = string.Format(CommonAppTextStrings.TRVOUCHERSSYNTAX, vSwipeCount + vManCount + vTotalCount, vSwipeCount);
            vResult = vResult.Replace(CommonAppTextStrings.TRVOUCHERS, vTrVouchers);
            vResult.Append(CommonAppTextStrings.TABLEEND);

            vTrVouchers = string.Format(CommonAppTextStrings.MANUALVOUCHERSSYNTAX, vManCount);
            vManResult = vManResult.Replace(CommonAppTextStrings.TRVOUCHERS, vTrVouchers);
            vResult.Append(vManResult);
            // Each section is closed with its own TABLEEND before the footer is added.
            vResult.Append(CommonAppTextStrings.TABLEEND);

            vResult.Append(CommonAppTextStrings.HTMLFOOTER);
            return vResult.ToString();
        }

        /// <summary>
        /// All properties start at their defaults: null strings and false.
        /// </summary>
        public TransListResult()
        {}
    }
}
