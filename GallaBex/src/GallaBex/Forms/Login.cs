/*
 * Builds the login screen on the shared application activity, wires its handlers, and sends a
 * login or forgot-PIN request built from the typed phone number. Show must run first: it calls
 * InitializeViews to inflate the layout and fill the widget fields, then attaches the handlers
 * that read those fields. Submit checks the phone and PIN, shows a wait indicator, and fills a
 * login info object with driver, vehicle and device details before calling Login on it. The
 * forgot-PIN link applies the same phone check before calling ForgotPIN, and a long press on the
 * logo switches the app step to configuration.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Telephony;
using LanvoDex;

namespace GallaBex.Forms
{
	public class Login
	{

		/// <summary>
		/// Captured once when the instance is created; InitializeViews uses it for the layout and
		/// every widget lookup.
		/// </summary>
		Android.App.Activity activity = AppStart.MyApplication;

		#pragma warning disable 0169
		/// <summary>
		/// These stay null until InitializeViews assigns them, so Show and every handler depend on
		/// it having run first.
		/// </summary>
		protected global::Android.Widget.RelativeLayout relativeLayout1;
		protected global::Android.Widget.ImageView imgHeaderBar;
		protected global::Android.Widget.ImageView imgLogo;
		protected global::Android.Widget.TextView lblTitle;
		protected global::Android.Widget.ImageButton btnSubmit;
		protected global::Android.Widget.TextView lblPhone;
		protected global::Android.Widget.EditText txtPhone;
		protected global::Android.Widget.TextView lblPIN;
		protected global::Android.Widget.EditText txtPIN;
		protected global::Android.Widget.TextView lblForgotPin;
		protected global::Android.Widget.TableLayout tableLayout1;
		protected global::Android.Widget.ImageButton btnKey1;
		protected global::Android.Widget.ImageButton btnKey2;
		protected global::Android.Widget.ImageButton btnKey3;
		protected global::Android.Widget.ImageButton btnKey4;
		protected global::Android.Widget.ImageButton btnKey5;
		protected global::Android.Widget.ImageButton btnKey6;
		protected global::Android.Widget.ImageButton btnKey7;
		protected global::Android.Widget.ImageButton btnKey8;
		protected global::Android.Widget.ImageButton btnKey9;
		protected global::Android.Widget.ImageButton btnKeyBlank;
		protected global::Android.Widget.ImageButton btnKey0;
		protected global::Android.Widget.ImageButton btnKeyDelete;
		protected global::Android.Widget.TextView lblVersion;
		#pragma warning restore 0169

		public void Show()
		{
			// Must come before any widget access below, since it replaces the content view and
			// refills every field.
			InitializeViews();

			AppStart.MyApplication.RemoveDisplayDialog();

			btnSubmit.SetBackgroundResource(Resource.Drawable.submitbutton);

			//wire up our events
			btnSubmit.Click += btnSubmit_Click;
			lblVersion.Text = AppStart.VersionLabel;

			txtPhone.Text= AppInfo.LastCellNumber;
			// With no remembered number the keyboard goes to the phone field; with one it goes
			// straight to the PIN.
			if (StringUtils.IsNullOrEmpty(txtPhone.Text))
				AppStart.ShowKeyboard(txtPhone);
			else
				AppStart.ShowKeyboard(txtPIN);

			// A long press on the logo is the only route into the configuration step here.
			imgLogo.LongClick += imgLogo_LongClick;

			// OR-ing in UnderlineText keeps the label's existing paint flags and only adds the
			// underline.
			lblForgotPin.PaintFlags = lblForgotPin.PaintFlags | PaintFlags.UnderlineText;
			lblForgotPin.Click += lblForgotPin_Click;
		}

		void InitializeViews()
		{
			// Inflating the layout replaces the previous views, so the lookups below bind to the
			// new widgets.
			activity.SetContentView(Resource.Layout.Login);

			// The field named relativeLayout1 holds the view whose id is header.
			relativeLayout1 = activity.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.header);
			imgHeaderBar = activity.FindViewById<Android.Widget.ImageView>(Resource.Id.imgHeaderBar);
			imgLogo = activity.FindViewById<Android.Widget.ImageView>(Resource.Id.logo);
			lblTitle = activity.FindViewById<Android.Widget.TextView>(Resource.Id.lblTitle);
			btnSubmit = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnSubmit);
			lblPhone = activity.FindViewById<Android.Widget.TextView>(Resource.Id.lblPhone);
			txtPhone = activity.FindViewById<Android.Widget.EditText>(Resource.Id.txtPhone);
			lblPIN = activity.FindViewById<Android.Widget.TextView>(Resource.Id.lblPIN);
			txtPIN = activity.FindViewById<Android.Widget.EditText>(Resource.Id.txtPIN);
			lblForgotPin = activity.FindViewById<Android.Widget.TextView>(Resource.Id.lblForgotPin);
			tableLayout1 = activity.FindViewById<Android.Widget.TableLayout>(Resource.Id.tableLayout1);
			btnKey1 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey1);
			btnKey2 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey2);
			btnKey3 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey3);
			btnKey4 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey4);
			btnKey5 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey5);
			btnKey6 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey6);
			btnKey7 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey7);
			btnKey8 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey8);
			btnKey9 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey9);
			btnKeyBlank = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKeyBlank);
			btnKey0 = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKey0);
			btnKeyDelete = activity.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnKeyDelete);
			lblVersion = activity.FindViewById<Android.Widget.TextView>(Resource.Id.lblVersion);
		}

		void lblForgotPin_Click(object c, EventArgs e) {
			lblForgotPin.PerformHapticFeedback(Android.Views.FeedbackConstants.KeyboardTap, Android.Views.FeedbackFlags.IgnoreGlobalSetting);
			// Example: "5551234567" passes; "555123" fails on length, and "8005551234" or
			// "15551234567" fail on the first digit. On failure only the alert shows, focus
			// returns to the phone field, and no request is sent.
			if (txtPhone.Text.Trim().Length < 10 || txtPhone.Text.Trim().StartsWith("8") || txtPhone.Text.Trim().StartsWith("1"))
			{
				AppStart.MyApplication.ShowAlert("Forgot PIN?", "Please contact Dispatch with your Cell Number and Vehicle Number for assitance.", null, false);
				AppStart.ShowKeyboard(txtPhone);
				return;
			}
			AppStart.HideKeyboard(txtPIN);
			// Only the driver id and trimmed phone are sent; the PIN field is not read on this
			// path.
			new MobileTransWebAPI.Models.AffDriverLoginInfo()
			{
				DriverID = AppStart.MyDriverInfo.DriverID,
				Phone = txtPhone.Text.Trim()
			}.ForgotPIN();
		}
		void imgLogo_LongClick(object c, EventArgs e) {
			AppStart.HideKeyboard(txtPIN);
			// The keyboard is hidden before the step changes, then DisplayStep is called once the
			// new step is set.
			AppInfo.CurrentStep = Enums.AppStep.Configuration;
			AppStart.DisplayStep();
		}

		void btnSubmit_Click(object c, EventArgs e) {
			btnSubmit.PerformHapticFeedback(Android.Views.FeedbackConstants.KeyboardTap, Android.Views.FeedbackFlags.IgnoreGlobalSetting);

			AppStart.HideKeyboard(txtPIN);

			// Rejects numbers that, trimmed as they are sent, have fewer than 10 characters or
			// start with 8 or 1.
			// This must stay identical to the forgot-PIN check so both paths accept the same
			// numbers.
			if (txtPhone.Text.Trim().Length < 10 || txtPhone.Text.Trim().StartsWith("8") || txtPhone.Text.Trim().StartsWith("1"))
			{
				// The inline error marks the field, and the early return skips the wait indicator
				// and the request.
				txtPhone.Error = "Invalid Phone Number";

				AppStart.ShowKeyboard(txtPhone);
				return;
			}

			// The PIN is only checked for being empty, and it is sent as typed, without the
			// trimming applied to the phone.
			if (StringUtils.IsNullOrEmpty(txtPIN.Text))
			{
				txtPIN.Error = "Enter your PIN";

				AppStart.ShowKeyboard(txtPIN);
				return;
			}

			// Shown only after both checks pass, so a rejected entry never brings up the wait
			// indicator.
			AppStart.ShowPleaseWait();

			AppStart.LogEvent("Login.Button Press");

			var mydriver = new MobileTransWebAPI.Models.AffDriverLoginInfo()
			{
				DriverID = AppStart.MyDriverInfo.DriverID,
				Phone = txtPhone.Text.Trim(),
				PIN = txtPIN.Text,
				Vehicle = AppStart.MyApplication.VehicleNo,
				AppName = AppStart.AppName,
			};

			// Used below only for the SIM serial number and subscriber id.
			var manager = AppStart.MyApplication.GetSystemService(Context.TelephonyService) as TelephonyManager;

			mydriver.Carrier = PhoneInfo.CarrierName;
			mydriver.DevicePhoneNumber = AppInfo.DevicePhoneNo;
			mydriver.SimSerialNumber = manager.SimSerialNumber;
			mydriver.SubscriberId = manager.SubscriberId;
			mydriver.HardwareManufacturer = PhoneInfo.Manufacturer;
			mydriver.HardwareModel = PhoneInfo.Model;
			mydriver.HardwareOS = PhoneInfo.OSVersion;

			// Called last, after every field, including the device and SIM details, has been set.
			mydriver.Login();
		}
	}
}
