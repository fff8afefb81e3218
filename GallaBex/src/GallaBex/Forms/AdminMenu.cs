/*
 * Shows the settings screen on the app's shared activity and sends each button to its action. Show
 * first inflates the layout through setContentView, which binds the fields through findViews. It
 * then fills the version and phone labels and attaches the click handlers. Most handlers change
 * screens by setting AppInfo.CurrentStep and calling AppStart.DisplayStep. Others open the system
 * Wi-Fi settings, start a version download, go back through AppStart.ProcessStep, or end the
 * process.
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
using RestSharp.Extensions;




namespace GallaBex.Forms
{
	public class AdminMenu
	{
        /// <summary>
        /// Taken from AppStart.MyApplication when the form is created; every layout change and view
        /// lookup runs on this activity.
        /// </summary>
        Activity _thisFormActivity = AppStart.MyApplication;

		protected RelativeLayout relativeLayout1;
		
		protected ImageView imgHeaderBar;
		protected ImageView imgLogo;
		protected Button btnBack, btnCarNo, btnSetWiFi, btnAppUpdate, btnWorkCity;

		protected TextView lblVersion, lblPhoneNo;

        protected Button btnQuitApp;



		public void Show()
		{
			// Must run first, because every view field below stays unset until findViews reads it
			// from the newly inflated layout.
			setContentView();

			lblVersion.Text = AppStart.VersionLabel;

			string phoneNo = AppInfo.GetTabletNo();

			// Only a ten-digit number goes through StringUtils.FormattedPhoneNumber; a number of
			// any other length is shown as it is stored.
			lblPhoneNo.Text = string.Format("{0}", (phoneNo.Length == 10) ? StringUtils.FormattedPhoneNumber(phoneNo) : phoneNo);

			// An empty number hides the label completely instead of leaving a blank line.
			if (StringUtils.IsNullOrEmpty(phoneNo))
			{
				lblPhoneNo.Visibility = ViewStates.Gone;
			}

			btnBack.SetBackgroundResource(Resource.Drawable.BackButton);

            // Handlers attach to the view objects just found, so each call to Show wires the
            // freshly inflated buttons.
            btnBack.Click += new EventHandler(performBack);
            btnCarNo.Click += new EventHandler(performEditCarNumber);
            btnSetWiFi.Click += new EventHandler(performEditWiFi);
			btnQuitApp.Click += new EventHandler(performQuitApplication);
			btnWorkCity.Click += new EventHandler(performEditWorkingCity);
            btnAppUpdate.Click += new EventHandler(performDownloadLatestVersion);
		}


		private void performEditWorkingCity(object o, EventArgs e)
		{
			AppInfo.CurrentStep = AppStep.WorkingCity;
			AppStart.DisplayStep();
		}

		private void performDownloadLatestVersion(object o, EventArgs e)
		{
			AppStart.DownloadNewVersion();
		}


		private void performQuitApplication(object o, EventArgs e)
		{
			// FeedbackFlags.IgnoreGlobalSetting makes the tap vibrate even when the system haptic setting
			// is off.
			btnQuitApp.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

			// Starts the launcher in its own task so the home screen comes up before this app's
			// activity is finished.
			Intent homeIntent = new Intent (Intent.ActionMain);
			homeIntent.AddCategory (Intent.CategoryHome);

			homeIntent.SetFlags (ActivityFlags.NewTask);

			AppStart.MyApplication.StartActivity (homeIntent);

		    // Finishing the activity and then killing its own process ends the app rather than
		    // just sending it to the background.
		    AppStart.MyApplication.Finish();
		    Process.KillProcess(Android.OS.Process.MyPid());
		}


		private void performEditWiFi(object o, EventArgs e)
		{ 
			btnSetWiFi.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);
            // Opens the system Wi-Fi settings on top of this screen; control comes back here when
            // the user returns.
            AppStart.MyApplication.StartActivity(new Intent(Settings.ActionWifiSettings));
		}

        private void performEditCarNumber(object o, EventArgs e)
        {
			btnCarNo.PerformHapticFeedback (FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

			// Same navigation pattern as the city button: set the step and let AppStart draw the
			// matching screen.
			AppInfo.CurrentStep = AppStep.CarNo;

			AppStart.DisplayStep ();
        }

		private void performBack(object o, EventArgs e)
		{
            btnBack.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

            // Leaves navigation to AppStart.ProcessStep, passing false.
            AppStart.ProcessStep(false);
		}




		private void findViews()
		{
			// FindViewById searches only the layout currently set on the activity, so every id
			// here must exist in GetSettingsLayout.
			relativeLayout1 = _thisFormActivity.FindViewById<RelativeLayout> (Resource.Id.Login_RootLayout);

			imgHeaderBar = _thisFormActivity.FindViewById<ImageView> (Resource.Id.Login_HeaderBar);
			imgLogo = _thisFormActivity.FindViewById<ImageView> (Resource.Id.Login_ImgLogo);
			btnBack = _thisFormActivity.FindViewById<Button> (Resource.Id.GetSettings_BtnBack);

			lblVersion = _thisFormActivity.FindViewById<TextView> (Resource.Id.GetSettings_LblVersion);
			btnCarNo = _thisFormActivity.FindViewById<Button> (Resource.Id.GetSettings_BtnCarNumber);
			btnSetWiFi = _thisFormActivity.FindViewById<Button> (Resource.Id.GetSettings_BtnSetWiFi);
			btnAppUpdate = _thisFormActivity.FindViewById<Button> (Resource.Id.GetSettings_BtnAppUpdate);

			btnWorkCity = _thisFormActivity.FindViewById<Button> (Resource.Id.GetSettings_BtnWorkCity);

			btnQuitApp = _thisFormActivity.FindViewById<Button> (Resource.Id.GetSettings_BtnQuitApp);


			lblPhoneNo = _thisFormActivity.FindViewById<TextView> (Resource.Id.GetSettings_LblPhoneNo);
		}

		private void setContentView()
		{
			_thisFormActivity.SetContentView(Resource.Layout.GetSettingsLayout);

			findViews ();
		}
	}
}
