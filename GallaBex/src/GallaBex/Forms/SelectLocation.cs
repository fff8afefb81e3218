/*
 * Shows a screen with two work-location buttons. A tap gives haptic feedback, sets WorkCity on the
 * object from AppStart.GetLoginInfo to that button's city string, and calls UpdateWorkCity on it.
 * Show must run first to load the layout and attach the handlers; _parent is
 * AppStart.MyApplication as it was when the instance was created.
 */
using System;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;

using MobileTransWebAPI.Models;

namespace GallaBex.Forms
{
    public class SelectLocation
    {
        Activity _parent = AppStart.MyApplication;

        #region Layout Members

        protected ImageView imgLogo;
        protected TextView lblMsg;
        protected TableLayout tblLocation;
        protected TableRow tableRow1;
        protected Button btnElizabeth;
        protected Button btnNewark;
        protected TextView lblVersion;

        #endregion

        public void Show()
        {
            _load_layout();

            btnNewark.Click += BtnNewark_Click;
            btnElizabeth.Click += BtnElizabeth_Click;
            lblVersion.Text = AppStart.VersionLabel;
        }

        /// <summary>
        /// The two click handlers differ only in the button used for feedback and the city string
        /// written to WorkCity.
        /// </summary>
        private void BtnNewark_Click(object sender, EventArgs e)
        {
            btnNewark.PerformHapticFeedback(Android.Views.FeedbackConstants.KeyboardTap, Android.Views.FeedbackFlags.IgnoreGlobalSetting);

            AffDriverLoginInfo loginInfo = AppStart.GetLoginInfo();
            loginInfo.WorkCity = "Newark";
            loginInfo.UpdateWorkCity();
        }

        private void BtnElizabeth_Click(object sender, EventArgs e)
        {
            btnElizabeth.PerformHapticFeedback(Android.Views.FeedbackConstants.KeyboardTap, Android.Views.FeedbackFlags.IgnoreGlobalSetting);

            AffDriverLoginInfo loginInfo = AppStart.GetLoginInfo();
            loginInfo.WorkCity = "Elizabeth";
            loginInfo.UpdateWorkCity();
        }

        #region Helper Methods

        /// <summary>
        /// SetContentView replaces the activity's content, so these lookups must follow it, and
        /// Show subscribes to the buttons only after this has assigned them.
        /// </summary>
        private void _load_layout()
        {
            _parent.SetContentView(Resource.Layout.SelectLocation);

            lblMsg = _parent.FindViewById<TextView>(Resource.Id.lblMsg);
            tblLocation = _parent.FindViewById<TableLayout>(Resource.Id.tblLocation);
            btnNewark = _parent.FindViewById<Button>(Resource.Id.btnNewark);
            btnElizabeth = _parent.FindViewById<Button>(Resource.Id.btnElizabeth);
            lblVersion = _parent.FindViewById<TextView>(Resource.Id.lblVersion);
            imgLogo = _parent.FindViewById<ImageView>(Resource.Id.imgLogo);
            tableRow1 = _parent.FindViewById<TableRow>(Resource.Id.tableRow1);
        }

        #endregion
    }
}
