/*
 * Shows a captured picture for confirmation before it is saved to the driver profile. It reuses
 * the TakePicturePageFive layout of BankDeposit, sets its own texts and hides the second text
 * line. OK encodes the bitmap as Base64 into AppStart.NewDriverProfile and copies the driver and
 * affiliate IDs from AppStart.MyDriverInfo. It then saves the profile with BankDepositPayout as
 * the step that follows. Back rebuilds the BankDeposit screen in place.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Android.Provider;


using Android.Net;


using GallaBex.Enums;
using GallaBex.Utils;
using LanvoDex;

using System.Net.Mail;

using RestSharp;

using Android.Content.PM;

using Java.IO;
using Android;

using ZXing.Mobile;
using ZXing;

using System.Net.Http;




namespace GallaBex.Forms
{
    public class BankDepositCheckPreview
    {
        /// <summary>
        /// Supplied by the caller and used both for display and as the saved image data.
        /// </summary>
        private Bitmap _bmp;

        private Activity _thisFormActivity = AppStart.MyApplication; 


        protected RelativeLayout relativeLayout1;
        protected ImageView imgLogo;
        protected TextView lblMessage, tvMessage, tvMessage2;
        protected ImageView imgPicture;
        protected ImageView btnBack, btnOk;


        public BankDepositCheckPreview(Bitmap pBitmap)
        {
            _bmp = pBitmap;
        }

        public void Show()
        {
            findViews();

            // findViews must run before this, since it inflates the layout and binds imgPicture.
            imgPicture.SetImageBitmap(_bmp);

            lblMessage.Text = StringConstants.NoCameraPresentMessageTitle;
            tvMessage.Text = StringConstants.PhotoOfBankInformationMessage1;
            tvMessage2.Visibility = ViewStates.Gone;

            btnOk.Click += new EventHandler(performOK);
            btnBack.Click += new EventHandler(performBack);


        }

        private void performOK(object o, EventArgs e)
        {
            btnOk.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

            // The wait indicator is shown before the synchronous encoding and the save call.
            AppStart.ShowPleaseWait();

                DriverProfile profile;
                profile = AppStart.NewDriverProfile;
                // The whole bitmap goes into the profile as a Base64 string.
                profile.VoidedCheck = BitMapUtils.ToBase64String(_bmp);
                profile.DriverID = AppStart.MyDriverInfo.DriverID;

                profile.AffiliateDriverID = AppStart.MyDriverInfo.AffiliateDriverID;
                profile.AffiliateID = AppStart.MyDriverInfo.AffiliateID; 
                // BankDepositPayout is passed as the step that follows the save.
                profile.SaveVoidedCheckOrDriversLicense (AppStep.BankDepositPayout);
        }


        private void performBack(object o, EventArgs e)
        {
            btnBack.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

            // A default BankDeposit uses the BankDeposit step, so pressing back on that screen
            // goes to Configuration. Its Show inflates the layout again, which replaces this
            // preview.
            var f = new BankDeposit();

            f.Show();  
        }


		private void findViews()
		{
			// Same lookup as BankDeposit, so the view ids are shared between the two forms.
			this.setContentView ();

			relativeLayout1 = _thisFormActivity.FindViewById<RelativeLayout> (Resource.Id.DeliveryOptions_RootLayout); 

			imgLogo = _thisFormActivity.FindViewById<ImageView> (Resource.Id.Logo_ImageView);
			btnBack = _thisFormActivity.FindViewById<ImageView> (Resource.Id.Logo_BackImageView);
			lblMessage = _thisFormActivity.FindViewById<TextView> (Resource.Id.CarNum_LblMessage); 
			tvMessage = _thisFormActivity.FindViewById<TextView> (Resource.Id.CarNum_TextView);
			imgPicture = _thisFormActivity.FindViewById<ImageView> (Resource.Id.TakePicture_ImageView);
			tvMessage2 = _thisFormActivity.FindViewById<TextView> (Resource.Id.TextView2);
			btnOk = _thisFormActivity.FindViewById<ImageView> (Resource.Id.KeypadButtonOK);
		}

		private void setContentView()
		{
            _thisFormActivity.SetContentView(Resource.Layout.TakePicturePageFive);	
		}
    }
}
