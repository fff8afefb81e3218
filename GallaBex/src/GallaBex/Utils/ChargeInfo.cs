using System;
using System.Linq;
using GallaBex.Enums;
using GallaBex.Forms;
using LanvoDex;
using MobileTransWebAPI.Controllers;
using MobileTransWebAPI.Models;
using Newtonsoft.Json;
using RestSharp;

namespace GallaBex.Utils
{
    /// <summary>
    /// The ride being charged: amounts, card, signature and end-of-ride GPS, sent as one charge.
    /// </summary>
    public class ChargeInfo
    {
        [JsonIgnore]
        DriverInfo mDriver;

        public ChargeInfo(DriverInfo pDriver)
        {
            mDriver = pDriver;
        }

        public ChargeInfo()
        {
        }

        public long DriverID { get; set; }
        public long AffiliateDriverID { get; set; }
        public string VehicleNo { get; set; }
        public decimal Fare { get; set; }
        public decimal Tolls { get; set; }
        public decimal Gratuity { get; set; }
        public decimal MiscFee { get; set; }
        public decimal TPFee { get; set; }
        public int Passengers { get; set; }
        public bool FlatRate { get; set; }
        public bool SwipeFailed { get; set; }
        public bool Swiped { get; set; }
        public string VoucherNo { get; set; }
        public bool PayDriverPayCard { get; set; }
        public string CardNo { get; set; } = "";
        public int CardExpMonth { get; set; }
        public int CardExpYear { get; set; }
        public string CVV { get; set; }
        public string Signature { get; set; }
        public GPSInfo GpsEnd { get; set; }
        public bool StoreForward { get; set; }
        public string ReferenceNo { get; set; }
        public decimal TotalCharge { get { return TotalWithTip + TPFee; } }

        [JsonIgnore]
        public string TextMsgCell { get; set; }
        [JsonIgnore]
        public string ErrorMsg { get; private set; }

        /// <summary>
        /// The trip before tip and service fee: fare, tolls and surcharge.
        /// </summary>
        [JsonIgnore]
        public decimal TotalBase { get { return Fare + Tolls + MiscFee; } }

        [JsonIgnore]
        public decimal TotalWithTip { get { return TotalBase + Gratuity; } }

        /// <summary>
        /// The amount a percentage tip is taken of.
        /// </summary>
        public decimal TotalChargeForTip()
        {
            return TotalBase;
        }

        /// <summary>
        /// The service fee for an amount: the fee of the first tier of the driver's fee list that
        /// the amount does not exceed, or of the last tier above them all; none without a list.
        /// </summary>
        public decimal GetMelvaVoFee(decimal pAmount)
        {
            if (mDriver == null || mDriver.TPFeesList == null || mDriver.TPFeesList.Count == 0)
                return 0;
            var lTiers = mDriver.TPFeesList.OrderBy(t => t.MaxAmount).ToList();
            return (lTiers.FirstOrDefault(t => pAmount <= t.MaxAmount) ?? lTiers.Last()).Fee;
        }

        public bool FillCardExpMonth(int pMonth)
        {
            if (pMonth < 1 || pMonth > 12)
            {
                ErrorMsg = "The expiration month must be from 01 to 12.";
                return false;
            }
            CardExpMonth = pMonth;
            return true;
        }

        /// <summary>
        /// Takes the two-digit year; a card that expired before this month is refused.
        /// </summary>
        public bool FillCardExpYear(int pYear)
        {
            int lYear = 2000 + pYear;
            if (lYear < DateTime.Today.Year || (lYear == DateTime.Today.Year && CardExpMonth < DateTime.Today.Month))
            {
                ErrorMsg = "The card has expired.";
                return false;
            }
            CardExpYear = lYear;
            return true;
        }

        /// <summary>
        /// Sends the charge; the answer is kept in AppStart.ChargeResult and shown as approved or
        /// declined. When the service can't be reached and the driver may store and forward, the
        /// charge is kept on the tablet and shown as approved with its reference.
        /// </summary>
        public void ChargeCard()
        {
            DriverID = mDriver.DriverID;
            AffiliateDriverID = mDriver.AffiliateDriverID;
            VehicleNo = AppStart.MyApplication.VehicleNo;
            RestRequest lRequest = new RestRequest("Charge", Method.GET);
            lRequest.AddParameter("b", StringUtils.Encrypt(JsonConvert.SerializeObject(this)));
            lRequest.Timeout = 30000;
            AppInfo.GetWebService().ExecuteAsync(lRequest, (response) =>
            {
                AppStart.MyApplication.RunOnUiThread(() => ChargeResponse(response));
            });
        }

        void ChargeResponse(IRestResponse pResponse)
        {
            AppStart.HidePleaseWait();
            ChargeResult lResult;
            if (pResponse.StatusCode == System.Net.HttpStatusCode.OK)
            {
                lResult = JsonConvert.DeserializeObject<ChargeResult>(pResponse.Content);
            }
            else if (pResponse.ResponseStatus != ResponseStatus.Completed && mDriver.StoreForward)
            {
                StoreForward = true;
                ReferenceNo = string.Format("SF-{0}-{1:yyMMddHHmmss}", DriverID, DateTime.Now);
                lResult = new ChargeResult { Approved = true, StoreForward = true, VoucherNo = ReferenceNo, Fare = Fare, Tolls = Tolls, TPFee = TPFee, Tip = Gratuity };
            }
            else
            {
                lResult = new ChargeResult { ErrorMsg = StringUtils.IsNullOrEmpty(pResponse.ErrorMessage) ? pResponse.StatusDescription : pResponse.ErrorMessage };
            }
            AppStart.ChargeResult = lResult;
            AppInfo.CurrentStep = lResult.Approved ? AppStep.ChargeApproved : AppStep.ChargeDeclined;
            AppStart.DisplayStep();
        }
    }
}
