/*
 * Shows the photo screen for the bank deposit steps and starts the device camera. Show inflates
 * the layout and binds the OK image to takePhoto and the back image to performBack. takePhoto
 * registers MediaStore entries and launches the camera with request code 1, so the result comes
 * back to the shared activity. performBack picks the previous step from the step this form was
 * built with, then redraws on the UI thread.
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
    public class BankDeposit
    {

		Activity _thisFormActivity = AppStart.MyApplication;

        /// <summary>
        /// Static, so the capture location can be read after this form instance is gone, once the
        /// camera returns.
        /// </summary>
        public static Android.Net.Uri PhotoUri;
		/// <summary>
		/// Decides where back leads. It defaults to BankDeposit, which sends back to Configuration.
		/// </summary>
		AppStep _currentStep;

        protected RelativeLayout relativeLayout1;
        protected ImageView imgLogo;
        protected TextView lblMessage, tvMessage, tvMessage2;
        protected ImageView imgPicture;
        protected ImageView btnBack, btnOk;


        public BankDeposit(AppStep pStep = AppStep.BankDeposit)
        {
            _currentStep = pStep;
        }

        public void Show()
        {
			findViews ();

			btnOk.Click += new EventHandler(takePhoto);
			btnBack.Click += new EventHandler(performBack);
        }


        private void takePhoto (object o, EventArgs e)
        {
			btnOk.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

			// Without a camera, a message form is shown and no MediaStore entry is created.
			if (CameraUtils.HasCamera (this._thisFormActivity)) 
			{
                // Uses external storage when it is mounted and internal storage otherwise, and
                // keeps the URI as a string on AppStart.
                AppStart.CameraImageUri = _thisFormActivity.ContentResolver.Insert(CameraUtils.IsExternalMediaMounted() ? MediaStore.Images.Media.ExternalContentUri : MediaStore.Images.Media.InternalContentUri, new ContentValues()).ToString();

                // Always uses external storage. This is the URI that the camera is told to write
                // to.
                PhotoUri = _thisFormActivity.ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, new ContentValues());

				var intent = new Intent (MediaStore.ActionImageCapture);
				intent.PutExtra (Android.Provider.MediaStore.ExtraOutput, PhotoUri);
				// Asks the camera not to return the picture inside the result intent.
				intent.PutExtra ("return-data", false);

				_thisFormActivity.StartActivityForResult(intent, 1);
			}

			else
			{
				var f = new MessageForm(StringConstants.NoCameraPresentMessageTitle,
					StringConstants.NoCameraPresentMessageBody);
				
				f.Show();

				return;

			}
        }


		private void performBack(object o, EventArgs e)
		{
			btnBack.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

			// Example: a form built with BankDepositCheckPreview returns to BankDeposit, one built
			// with BankDeposit returns to Configuration, and any other step is redisplayed as it
			// is.
			var step = this._currentStep;

			if (step == AppStep.BankDepositCheckPreview)
			{
				AppInfo.CurrentStep = AppStep.BankDeposit;
			}
			else if (step == AppStep.BankDeposit)
			{
				AppInfo.CurrentStep = AppStep.Configuration;
			}
			else
			{
				AppInfo.CurrentStep = step;
			}


            // The redraw is posted to the UI thread, because DisplayStep replaces the activity's
            // views.
            AppStart.MyApplication.RunOnUiThread (
				() => 
				{
					AppStart.DisplayStep();
				}
		    );
		}


		private void findViews()
		{
			// Unlike AdminMenu, the layout is inflated here, so findViews alone prepares the
			// screen.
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
