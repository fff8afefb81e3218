/*
 * Sends the current driver's transaction-list query to the server and shows the reply. The request
 * is stamped with a server-adjusted time key, serialized to JSON, encrypted and passed as a GET
 * parameter. The reply is handled on the UI thread: a 200 response opens a history form with the
 * parsed data, and any other status shows a failure message.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Net.Http;
using GallaBex.Forms;
using LanvoDex;

namespace GallaBex.Utils
{
    public class TransListRequest
    {
        public long DriverID { get; set; }
        public long AffDriverID { get; set; }
        public bool CurrentMonth { get; set; }

        public string VoucherNo { get; set; }

        public string RequestKey { get; set; }

        public bool GetAllForMasterVoucher { get; set; }

        //FullDate = pass the full date time to the server to be treated as the local datetime
        public bool FullDate { get; set; }

        public string toJSon()
        {
            // Server time is the device's UTC time shifted by AppInfo.ServerTimeOffset seconds.
            // The key is rebuilt on every call, so each serialization carries a fresh timestamp.
            DateTime dtNow = DateTime.UtcNow.AddSeconds(AppInfo.ServerTimeOffset);
            RequestKey = dtNow.ToString("yyyy-MM-dd HH:mm:ss.fffffff");

            // Every public property is serialized, including the RequestKey set just above.
            return JsonConvert.SerializeObject(this);
        }

        public void SendRequest()
        {
            // The IDs are read from AppStart.MyDriverInfo at send time, replacing any values set
            // earlier.
            DriverID = AppStart.MyDriverInfo.DriverID;
            AffDriverID = AppStart.MyDriverInfo.AffiliateDriverID;

            var client = AppInfo.GetWebService();
            var request = new RestRequest("/Transactions/", Method.GET);
            FullDate = true;

            string sJson = LanvoDex.StringUtils.Encrypt(toJSon());

            request.AddParameter("myobjectDto", sJson);
            // The timeout is in milliseconds, so 10000 is ten seconds.
            request.Timeout = 10000;
            client.ExecuteAsync(request, response => { getTransactionsResponse(response); });

        }

        void getTransactionsResponse(IRestResponse response)
        {
            AppStart.MyApplication.RunOnUiThread(() =>
            {
                // Only an exact 200 status is treated as success.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    TransListResult data = JsonConvert.DeserializeObject<TransListResult>(response.Content);
                    AppStart.MyApplication.RunOnUiThread(() => new TransHistory(data).Show());
                }
                else
                {
                    AppStart.MyApplication.RunOnUiThread(() =>
                    {
                        string sMsg = "Detected_problem_with_RestAPI";
                        new MessageForm("failed", sMsg).Show();
                    });
                }
            });
        }


        public void PayDriver()
        {
            DriverID = AppStart.MyDriverInfo.DriverID;
            AffDriverID = AppStart.MyDriverInfo.AffiliateDriverID;
        }
    }
}
