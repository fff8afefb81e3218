/*
 * Sends a driver's login and account requests to a web service and applies the replies to the
 * app's shared state. Each request serializes the whole object to JSON with a timestamp adjusted
 * to server time, encrypts that JSON with StringUtils.Encrypt and sends it as the "b" parameter,
 * or as the request body for UpdateWorkCity. Replies arrive in RestSharp callbacks and are passed
 * to RunOnUiThread, where handlers update the shared driver info, the saved login info and the
 * current app step, and show message forms. The AppInfo.UpdatingDriverProfile flag makes a login
 * refresh run silently, and LoginResponse clears it once the refresh finishes. GetFundingInfo or
 * GetFundingInfoDelayed must succeed before RequestFunding, because RequestFunding reads the
 * FundPayCard.MyFundingInfo that their handlers store.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Text;
using LanvoDex;


namespace MobileTransWebAPI.Models
{
    /// <summary>
    /// Acts both as the JSON payload and as the object that sends the requests. toJSon serializes
    /// the whole instance, so every property, including the device fields Login fills in, goes out
    /// with each request.
    /// </summary>
    public class AffDriverLoginInfo
    {
        
        public long DriverID { get; set; }
        public string UserID { get; set; }
        public string Phone { get; set; }
        public string PIN { get; set; }
        public string Vehicle { get; set; }
        /// <summary>
        /// toJSon overwrites this on every serialization, so any value set beforehand is never
        /// sent.
        /// </summary>
        public string RequestTime { get; set; }
        public bool PhoneNumberOnly { get; set; }
        public string SimSerialNumber { get; set; }
        public string DevicePhoneNumber { get; set; }
        public string SubscriberId { get; set; }
        public string HardwareManufacturer { get; set; }
        public string HardwareModel { get; set; }
        public string HardwareOS { get; set; }
        public string Carrier { get; set; }
        public string AppName { get; set; }
        public bool InfoUpdate { get; set; }
        public string WorkCity { get; set; }
        public string VersionNo { get; set; }
        

        /// <summary>
        /// Stamps RequestTime with the current UTC time shifted by ServerTimeOffset seconds, then
        /// serializes this instance with Json.NET. Calling it changes the object as well as
        /// returning the JSON.
        /// </summary>
        public string toJSon()
        {
            DateTime dt = DateTime.UtcNow;
            // For example, 12:00:00 UTC with an offset of -5 gives "…12:00:00" becoming
            // "…11:59:55" in RequestTime.
            dt = dt.AddSeconds(GallaBex.AppInfo.ServerTimeOffset);
            RequestTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Fills in the carrier, SIM, subscriber, hardware and app version fields and then queues
        /// an asynchronous GET to "Login". LoginResponse handles the reply on the UI thread.
        /// </summary>
        public void Login()
        {
            // No wait progress is shown during a profile refresh. LoginResponse still calls
            // HideWaitProgress in both cases.
            if (!GallaBex.AppInfo.UpdatingDriverProfile)
            {
                GallaBex.AppStart.ShowWaitProgress();
            }

            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request = new RestRequest("Login", Method.GET);
            request.RequestFormat = DataFormat.Json;
        
            // The device details are read just before encryption, so each login request carries
            // the values current at that moment.
            var tm = GallaBex.AppStart.MyApplication.GetSystemService(Android.Content.Context.TelephonyService) as Android.Telephony.TelephonyManager;
            Carrier = PhoneInfo.CarrierName;
            DevicePhoneNumber = GallaBex.AppInfo.DevicePhoneNo;
            SimSerialNumber = tm.SimSerialNumber;
            SubscriberId = tm.SubscriberId;
            HardwareManufacturer = PhoneInfo.Manufacturer;
            HardwareModel = PhoneInfo.Model;
            HardwareOS = PhoneInfo.OSVersion;
            VersionNo = GallaBex.AppInfo.AppVersion;

            // toJSon also stamps RequestTime here, so the encrypted payload carries the time of
            // this call.
            var enc = StringUtils.Encrypt(this.toJSon());

            request.AddParameter("b", enc);
            // The timeout is 30000 milliseconds, that is 30 seconds.
            request.Timeout = 30000;
            service.ExecuteAsync(request, (response) =>
            {
                // The callback may run off the UI thread. The handler creates forms and changes
                // app state, so it is passed to RunOnUiThread.
                GallaBex.AppStart.MyApplication.RunOnUiThread(() => LoginResponse(response));
            });

            // This runs right after the request is queued and before any reply arrives, so the
            // attempted login info is saved whatever the outcome.
            GallaBex.AppStart.SaveLoginInfo(this);
        }

        /// <summary>
        /// Handles replies to both Login and UpdateWorkCity. A 200 response can still be a
        /// rejection through ErrorMsg, and the final block ends a profile refresh on every path, OK
        /// or not.
        /// </summary>
        private void LoginResponse(IRestResponse response)
        {
            // Hidden first, on every path, including when Login never showed it.
            GallaBex.AppStart.HideWaitProgress();

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                DriverLoginResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<DriverLoginResult>(response.Content);

                // A non-empty ErrorMsg inside an OK response means the login was rejected. During
                // a refresh no dialog appears; the step is set back to Login instead.
                if (!LanvoDex.StringUtils.IsNullOrEmpty(result.ErrorMsg))
                {
                    if (GallaBex.AppInfo.UpdatingDriverProfile)
                    {
                        GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.Login;
                    }
                    else
                    {
                        GallaBex.Forms.MessageForm alert2 = new GallaBex.Forms.MessageForm("Driver Login", result.ErrorMsg);
                        alert2.Show();
                    }
                }
                else
                {
                    // Copies the server's result onto the shared driver info object that the rest
                    // of the app reads, and marks the login as succeeded.
                    MobileTransWebAPI.Controllers.DriverInfo driverInfo = GallaBex.AppStart.MyDriverInfo;
                    driverInfo.AffiliateID = result.AffiliateID;
                    driverInfo.AffiliateDriverID = result.AffiliateDriverID;
                    driverInfo.VehicleNo = result.VehicleNo;
                    driverInfo.LoginFailed = false;
                    driverInfo.DispatchAvailable = result.DispatchAvailable;
                    driverInfo.TaxiPayPin = result.TaxiPayPin;
                    driverInfo.AffiliateName = result.AffiliateName;
                    driverInfo.DriverName = result.DriverName;
                    driverInfo.DriverID = result.DriverID;
                    driverInfo.Cell = result.TaxiPayCell;
                    driverInfo.Active = result.Active;
                    driverInfo.ChargeMaxAmount = result.ChargeMaxAmount;
                    driverInfo.ChargeMaxSwipeAmount = result.ChargeMaxSwipeAmount;
                    driverInfo.StartingFare = result.StartingFare;
                    driverInfo.AdminCode = result.AdminCode;
                    // Falls back to the vehicle number the application holds when the server
                    // returns none.
                    if (LanvoDex.StringUtils.IsNullOrEmpty(driverInfo.VehicleNo))
                    {
                        driverInfo.VehicleNo = GallaBex.AppStart.MyApplication.VehicleNo;
                    }
                    driverInfo.TPFeesList = result.TPFeesList;
                    driverInfo.ChargeKioskSlip = result.ChargeKioskSlip;
                    driverInfo.HasBankInfo = result.HasBankInfo;
                    driverInfo.StoreForward = result.StoreForward;
                    driverInfo.FraudSuspected = result.FraudSuspected;
                    driverInfo.DeviceID = result.DeviceID;
                    driverInfo.HasPayCard = result.HasPayCard;
                    driverInfo.AskWorkingCity = result.AskWorkingCity;
                    driverInfo.SelfRedemptionFee = result.SelfRedemptionFee;
                    driverInfo.SelfRedemption = result.SelfRedemption;
                    driverInfo.FundPayCardDelayed = result.FundPayCardDelayed;
                    driverInfo.FundPayCardDelayedMinusHours = result.FundPayCardDelayedMinusHours;
                    driverInfo.SignatureRequiredAmt = result.SignatureRequiredAmt;
                    driverInfo.AndroidAppVersion = result.AndroidAppVersion;
                    driverInfo.MinAppVersion = result.MinAppVersion;
                    driverInfo.UpdateDriverProfileTimer = result.UpdateDriverProfileTimer;
                    // Saved only after all fields are copied, so the stored profile matches this
                    // reply.
                    GallaBex.AppStart.SaveDriverInfoToDevice();

                    // This changes the saved login info, not this instance: its UserID becomes the
                    // encrypted AffiliateDriverID from the result.
                    var loginInfo = GallaBex.AppStart.GetLoginInfo();
                    loginInfo.UserID = StringUtils.Encrypt(result.AffiliateDriverID.ToString());
                    GallaBex.AppStart.SaveLoginInfo(loginInfo);

                    // A normal login goes on to ProcessDriverInfo. During a refresh, an inactive
                    // driver is sent back to the Login step with a suspension notice showing the
                    // driver ID and the formatted cell number.
                    if (!GallaBex.AppInfo.UpdatingDriverProfile)
                    {
                        GallaBex.AppInfo.ProcessDriverInfo();
                    }
                    else if (!driverInfo.Active)
                    {
                        GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.Login;
                        StringBuilder msg = new StringBuilder("Please call the office for more information.");
                        msg.AppendFormat("\r\nDriver ID is: {0}", driverInfo.DriverID);
                        msg.AppendFormat("\r\nPhone: {0}", StringUtils.FormattedPhoneNumber(driverInfo.Cell));
                        GallaBex.Forms.MessageForm alert = new GallaBex.Forms.MessageForm("Account Suspended", msg.ToString());
                        alert.Show(false);
                    }
                    else if (driverInfo.LoginFailed)
                    {
                        GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.Login;
                        GallaBex.AppStart.DisplayStep();
                    }
                }
            }
            else if (!GallaBex.AppInfo.UpdatingDriverProfile)
            {
                GallaBex.Forms.MessageForm alert = new GallaBex.Forms.MessageForm("Status Code Not OK", String.Format("Status Code {0}\r\n{1}", response.StatusDescription, response.Content));
                alert.Show();
            }

            // Ends a refresh. If the current step is one of the charge or admin steps, DisplayStep
            // redraws it with the updated info. If the error branch set the step to Login, nothing
            // matches and no redraw happens. The timer is then re-enabled and the flag cleared.
            if (GallaBex.AppInfo.UpdatingDriverProfile)
            {
                switch (GallaBex.AppInfo.CurrentStep)
                {
                    case GallaBex.Enums.AppStep.ChargeSwipe:
                    case GallaBex.Enums.AppStep.ChargeManual:
                    case GallaBex.Enums.AppStep.ChargeYourRide:
                    case GallaBex.Enums.AppStep.Admin:
                    case GallaBex.Enums.AppStep.ChargeListMenu:
                        GallaBex.AppStart.DisplayStep();
                        break;
                }
                GallaBex.AppInfo.EnableTimerLatestDriverInfo();
                GallaBex.AppInfo.UpdatingDriverProfile = false;
            }
        }

        /// <summary>
        /// Uses the blocking Execute, so the calling thread waits for the reply or for the
        /// 30-second timeout. The reply is only written to the console.
        /// </summary>
        internal void RequestWorkCityChange()
        {
            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request = new RestRequest("SendVerificationWakeUpPhone", Method.GET);
            request.RequestFormat = DataFormat.Json;
            var enc = StringUtils.Encrypt(this.toJSon());
            request.AddParameter("b", enc);
            request.Timeout = 30000;
            var response = service.Execute(request);
            Console.WriteLine(response);

            // Shown whatever the service returned.
            GallaBex.AppStart.MyApplication.ShowAlert
                        (
                "Update Work City",
                "In order to receive dispatches, you must contact MelvaVo to request the change in work city",
                                    null,
                false
                        );
        }

        /// <summary>
        /// Asks the service to send the driver's PIN by text message to the cell number.
        /// </summary>
        public void ForgotPIN()
        {
            // Wait progress is shown here and hidden in the callback before the alert appears.
            GallaBex.AppStart.ShowWaitProgress();
            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request = new RestRequest("ForgotPIN", Method.GET);
            request.AddParameter("b", StringUtils.Encrypt(this.toJSon()));
            request.Timeout = 30000;
            service.ExecuteAsync(request, (response) =>
            {
                GallaBex.AppStart.MyApplication.RunOnUiThread(() =>
                {
                    GallaBex.AppStart.HideWaitProgress();
                    // ServiceError returns an empty string when the reply counts as success. The
                    // success text then uses this instance's Phone, not the number held by the
                    // server.
                    string error = GallaBex.AppInfo.ServiceError(response);
                    GallaBex.AppStart.MyApplication.ShowAlert("Forgot PIN?", StringUtils.IsNullOrEmpty(error)
                        ? String.Format("Your PIN has been sent by text message to {0}.", StringUtils.FormattedPhoneNumber(Phone)) : error, null, false);
                });
            });
        }

        /// <summary>
        /// Queues an asynchronous GET with a 10-second timeout. FundingInfoResponse handles the
        /// reply on the UI thread.
        /// </summary>
        public void GetFundingInfo()
        {
            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request = new RestRequest("GetFundingInfo", Method.GET);
            request.RequestFormat = DataFormat.Json;
            var enc = StringUtils.Encrypt(this.toJSon());
            request.AddParameter("b", enc);
            request.Timeout = 10000;
            service.ExecuteAsync(request, (response) =>
            {
                GallaBex.AppStart.MyApplication.RunOnUiThread(() => FundingInfoResponse(response));
            });
        }

        /// <summary>
        /// On OK, stores the deserialized info in the static FundPayCard.MyFundingInfo, which
        /// RequestFunding later reads, and opens the FundPayCard form. Unlike the delayed variant,
        /// it does not check ErrorMessage here.
        /// </summary>
        private void FundingInfoResponse(IRestResponse response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                GallaBex.Forms.FundPayCard.MyFundingInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<FundingPayCardInfo>(response.Content);
                new GallaBex.Forms.FundPayCard().Show();
            }
            else if (!GallaBex.AppInfo.UpdatingDriverProfile)
            {
                // The idle timer restarts so the error dialog is not cut short by the idle
                // timeout.
                GallaBex.AppInfo.ResetIdleTimeout();
                // OK on the message leads back to the settings menu, not to this step's request again.
                GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.Configuration;
                GallaBex.Forms.MessageForm msg = new GallaBex.Forms.MessageForm("Status Code Not OK", String.Format("Status Code {0}\r\n{1}", response.StatusCode, response.Content));
                msg.Show();
            }

            // Runs on every path, after any form has been shown.
            GallaBex.AppStart.HidePleaseWait();
        }

        /// <summary>
        /// Same flow as GetFundingInfo, but calls the "GetFundingInfoDelayed" operation and has its
        /// own handler.
        /// </summary>
        public void GetFundingInfoDelayed()
        {
            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request = new RestRequest("GetFundingInfoDelayed", Method.GET);
            request.RequestFormat = DataFormat.Json;
            var enc = StringUtils.Encrypt(this.toJSon());
            request.AddParameter("b", enc);
            request.Timeout = 10000;
            service.ExecuteAsync(request, (response) =>
            {
                GallaBex.AppStart.MyApplication.RunOnUiThread(() => FundingInfoDelayedResponse(response));
            });
        }

        private void FundingInfoDelayedResponse(IRestResponse response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                FundingPayCardInfo fundingInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<FundingPayCardInfo>(response.Content);

                // A non-empty ErrorMessage inside an OK reply means nobody can fund the card. The
                // app returns to the Configuration step and shows the message in 28-point text.
                if (!LanvoDex.StringUtils.IsNullOrEmpty(fundingInfo.ErrorMessage))
                {
                    GallaBex.AppInfo.ResetIdleTimeout();
                    GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.Configuration;
                    GallaBex.Forms.MessageForm msg2 = new GallaBex.Forms.MessageForm("No One Available.", fundingInfo.ErrorMessage);
                    msg2.FontSize = 28;
                    msg2.Show();
                }
                else
                {
                    // The client sets this flag, not the server. RequestFunding and
                    // RequestFundingResponse both branch on it later.
                    fundingInfo.DelayedFunding = true;
                    GallaBex.Forms.FundPayCard.MyFundingInfo = fundingInfo;
                    new GallaBex.Forms.FundPayCard().Show();
                }
            }
            else if (!GallaBex.AppInfo.UpdatingDriverProfile)
            {
                GallaBex.AppInfo.ResetIdleTimeout();
                // OK on the message leads back to the settings menu, not to this step's request again.
                GallaBex.AppInfo.CurrentStep = GallaBex.Enums.AppStep.Configuration;
                GallaBex.Forms.MessageForm msg = new GallaBex.Forms.MessageForm("Status Code Not OK", String.Format("Status Code {0}\r\n{1}", response.StatusCode, response.Content));
                msg.Show();
            }

            GallaBex.AppStart.HidePleaseWait();
        }

        /// <summary>
        /// Requires FundPayCard.MyFundingInfo to have been set by one of the funding-info handlers.
        /// Its DelayedFunding flag chooses which operation is called.
        /// </summary>
        internal void RequestFunding()
        {
            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request;
            // For example, DelayedFunding true calls "RequestFundingInfoDelayed"; false calls
            // "RequestFundingInfo".
            request = GallaBex.Forms.FundPayCard.MyFundingInfo.DelayedFunding ? new RestRequest("RequestFundingInfoDelayed", Method.GET) : new RestRequest("RequestFundingInfo", Method.GET);
            request.RequestFormat = DataFormat.Json;
            var enc = StringUtils.Encrypt(this.toJSon());
            request.AddParameter("b", enc);
            request.Timeout = 10000;
            service.ExecuteAsync(request, (response) =>
            {
                GallaBex.AppStart.MyApplication.RunOnUiThread(() => RequestFundingResponse(response));
            });
        }

        /// <summary>
        /// On OK, shows the server's ReturnMessage in 30-point text. The title depends only on the
        /// client-side DelayedFunding flag, not on the transfer result.
        /// </summary>
        private void RequestFundingResponse(IRestResponse response)
        {
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                LanvoDex.Banking.FundsTransferResponse transferResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LanvoDex.Banking.FundsTransferResponse>(response.Content);
                GallaBex.AppInfo.ResetIdleTimeout();

                string title;
                if (GallaBex.Forms.FundPayCard.MyFundingInfo.DelayedFunding)
                {
                    title = "Funding Rejected";
                }
                else
                {
                    title = "Funding";
                }
                GallaBex.Forms.MessageForm msg3 = new GallaBex.Forms.MessageForm(title, transferResponse.ReturnMessage, false, true);
                msg3.FontSize = 30;
                msg3.Show();
            }
            else if (!GallaBex.AppInfo.UpdatingDriverProfile)
            {
                // Outside a refresh, a non-OK status is reported in 28-point text. Unlike the
                // funding-info handlers, the current step is left unchanged.
                GallaBex.AppInfo.ResetIdleTimeout();
                GallaBex.Forms.MessageForm msg2 = new GallaBex.Forms.MessageForm("Status Code Not OK", String.Format("Status Code {0}\r\n{1}", response.StatusCode, response.Content));
                msg2.FontSize = 28;
                msg2.Show();
            }

            GallaBex.AppStart.HidePleaseWait();
        }

        /// <summary>
        /// Sends the encrypted JSON as the body of a POST instead of as a "b" parameter. The reply
        /// goes through LoginResponse, so an OK reply updates and saves the driver info just as a
        /// login does.
        /// </summary>
        public void UpdateWorkCity()
        {
            GallaBex.AppStart.ShowWaitProgress();
            var service = GallaBex.AppInfo.GetWebService();
            RestRequest request = new RestRequest("UpdateWorkCity", Method.POST);
            request.RequestFormat = DataFormat.Json;
            var enc = StringUtils.Encrypt(this.toJSon());
            request.AddBody(enc);
            request.Timeout = 30000;
            service.ExecuteAsync(request, (response) =>
            {
                // LoginResponse hides the wait progress shown at the start of this method.
                GallaBex.AppStart.MyApplication.RunOnUiThread(() => LoginResponse(response));
            });
        }
    }
}
