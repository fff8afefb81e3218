/*
 * Asks the ride service to send a charge's receipt. The object is stamped with the logged-in
 * driver's ID and sent as encrypted JSON, and any service error appears in a message form.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using LanvoDex;

namespace MobileTransWebAPI.Models
{
    /// <summary>
    /// A receipt for a charge, sent by the service to a cell number (text message) or an e-mail address.
    /// </summary>
    public class ReceiptRequestInfo
    {
        public string TransNo { get; set; }
        public string ReceiptTo { get; set; }
        public long DriverID { get; set; }

        public void SendReceipt()
        {
            // Set before serializing, so the ID travels inside the encrypted payload.
            DriverID = GallaBex.AppStart.MyDriverInfo.DriverID;
            RestRequest request = new RestRequest("SendReceipt", Method.GET);
            request.AddParameter("b", StringUtils.Encrypt(JsonConvert.SerializeObject(this)));
            // RestSharp timeouts are in milliseconds, so the wait here is 30 seconds.
            request.Timeout = 30000;
            // Returns at once; the reply is handled only in this callback.
            GallaBex.AppInfo.GetWebService().ExecuteAsync(request, (response) =>
            {
                string error = GallaBex.AppInfo.ServiceError(response);
                if (!StringUtils.IsNullOrEmpty(error))
                {
                    GallaBex.AppStart.MyApplication.RunOnUiThread(() => new GallaBex.Forms.MessageForm("Receipt", error).Show());
                }
            });
        }
    }
}
