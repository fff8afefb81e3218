using System;
using Android.App;
using Android.Widget;

namespace GallaBex.Forms
{
    /// <summary>
    /// The service declined the charge: its reason, and Back to try again.
    /// </summary>
    public class ChargeDeclined
    {
        Activity _activity = AppStart.MyApplication;

        public void Show()
        {
            _activity.SetContentView(Resource.Layout.ChargeDeclined);
            _activity.FindViewById<TextView>(Resource.Id.lblReason).Text = AppStart.ChargeResult.ErrorMsg;
            _activity.FindViewById<TextView>(Resource.Id.lblVersion).Text = AppStart.VersionLabel;
            _activity.FindViewById<Button>(Resource.Id.btnBack).Click += (sender, e) => AppStart.ProcessStep(false);
            AppStart.HidePleaseWait();
        }
    }
}
