/*
 * Checks a voucher against the web service and moves the app to its next step based on the reply.
 * The request properties are serialized to JSON, encrypted, and sent asynchronously. The reply is
 * handled on the UI thread. ValidateVoucher must be called after VoucherNo and CardNo are set,
 * since toJSon stamps RequestKey and serializes the object as it stands.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using LanvoDex;

namespace MobileTransWebAPI.Models
{
    public class ValidateVoucherRequest
    {
        public String VoucherNo { get; set; }
        public String CardNo { get; set; }
        public String RequestKey { get; set; }

        public String toJSon()
        {
            DateTime datetime = DateTime.UtcNow;
            // Shifts device UTC time by ServerTimeOffset seconds before it is used as the key.
            datetime = datetime.AddSeconds(GallaBex.AppInfo.ServerTimeOffset);
            // Gives a 17-digit timestamp down to milliseconds, set before serialization so it goes
            // into the JSON.
            RequestKey = datetime.ToString("yyyyMMddHHmmssfff");
            return JsonConvert.SerializeObject(this);
        }

        public void ValidateVoucher()
        {
            RestClient client = GallaBex.AppInfo.GetWebService();
            var request = new RestRequest("ValidateVoucher", Method.GET);
            request.RequestFormat = DataFormat.Json;
            // The whole JSON is encrypted and sent as one "data" parameter, which RestSharp puts
            // in the query string for a GET.
            String textData = StringUtils.Encrypt(toJSon());           
            request.AddParameter("data", textData);
            // Timeout is in milliseconds, so 10 seconds.
            request.Timeout = 10000;
            client.ExecuteAsync(request, response => {
                // The callback runs off the UI thread, so it is marshalled back before any form is
                // touched.
                GallaBex.AppStart.MyApplication.RunOnUiThread(() => ValidateVoucher_Complete(response));
            });
        }

        private void ValidateVoucher_Complete(RestSharp.IRestResponse response)
        {
            GallaBex.AppStart.HideWaitProgress();
            // FlatRate is the default next step, and each failure path below overwrites it with
            // NoRide.
            GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.FlatRate;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                ValidateVoucherResponse validateVoucherResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<ValidateVoucherResponse>(response.Content);
                if (!StringUtils.IsNullOrEmpty(validateVoucherResponse.ErrorMsg) || !validateVoucherResponse.Valid)
                {
                    // Only an invalid voucher stops the flow. A valid reply that carries an
                    // ErrorMsg still falls through to DisplayStep.
                    if (!validateVoucherResponse.Valid)
                    {
                        GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.NoRide;
                        GallaBex.Forms.MessageForm messageForm = new GallaBex.Forms.MessageForm("Error", validateVoucherResponse.ErrorMsg);
                        messageForm.Show();
                        return;
                    }
                }
            }
            else
            {
                GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.NoRide;
                new GallaBex.Forms.MessageForm("Status Code Not OK", GallaBex.AppInfo.ServiceError(response)).Show();
                return;
            }
            // Reached only on HTTP OK with Valid true, showing the FlatRate step.
            GallaBex.AppStart.DisplayStep();
        }
    }
}
