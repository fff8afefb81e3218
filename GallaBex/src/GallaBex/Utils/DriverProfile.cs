using System;
using GallaBex.Enums;
using GallaBex.Forms;
using LanvoDex;
using Newtonsoft.Json;
using RestSharp;

namespace GallaBex.Utils
{
    /// <summary>
    /// The driver's bank details and voided check, saved to the service.
    /// </summary>
    public class DriverProfile
    {
        public long DriverID { get; set; }
        public long? AffiliateDriverID { get; set; }
        public long AffiliateID { get; set; }
        public string BankRouting { get; set; } = "";
        public string BankAcctNo { get; set; } = "";
        public string BankHolder { get; set; } = "";
        public string VoidedCheck { get; set; }

        public DriverProfile()
        {
            AffiliateDriverID = AppStart.MyDriverInfo.AffiliateDriverID;
        }

        /// <summary>
        /// Sends the profile with its picture; once the service has it, the driver has bank info and
        /// the app goes on to pNextStep.
        /// </summary>
        public void SaveVoidedCheckOrDriversLicense(AppStep pNextStep)
        {
            RestRequest lRequest = new RestRequest("UpdateDriverProfile", Method.POST);
            lRequest.AddParameter("b", StringUtils.Encrypt(JsonConvert.SerializeObject(this)));
            lRequest.Timeout = 60000;
            AppInfo.GetWebService().ExecuteAsync(lRequest, (response) =>
            {
                AppStart.MyApplication.RunOnUiThread(() =>
                {
                    AppStart.HidePleaseWait();
                    string lError = AppInfo.ServiceError(response);
                    if (!StringUtils.IsNullOrEmpty(lError))
                    {
                        new MessageForm(MyConstants.BankDepositCaption, lError).Show();
                        return;
                    }
                    AppStart.MyDriverInfo.HasBankInfo = true;
                    AppStart.SaveDriverInfoToDevice();
                    AppInfo.CurrentStep = pNextStep;
                    AppStart.DisplayStep();
                });
            });
        }
    }
}
