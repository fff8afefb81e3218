/*
 * Builds the driver's menu screen on the shared activity. Show lays out the views and fills the
 * labels, then adds grid items according to the driver's flags, each tagged with a MenuGridItem
 * value; a click reads that tag back and dispatches on it. Most entries set AppInfo.CurrentStep
 * and call DisplayStep. Protected entries first ask for the driver's PIN or the admin password in
 * a dialog, and ReturnStep and DlgView carry the target step and the dialog view from the prompt
 * to its OK handler. Entries that need a signed-in driver appear only when AffiliateDriverID is
 * non-zero.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using System.Collections.Generic;
using Android.Widget;
using GallaBex.Utils;
using GallaBex.Enums;
using LanvoDex;

namespace GallaBex.Forms {
	public class Configuration {
		/// <summary>
		/// DoGridSelection casts the clicked view's Tag back to this enum, so the ints given to
		/// GridItem in Show must match these values.
		/// </summary>
		private enum MenuGridItem {
			ChargeListMenu = 0,
			Voucher = 1,
			BankRouting = 2,
			EnterFareManual = 3,
			SignOut = 4,
			TrainingManual = 5,
			Admin = 6,
			UpdateVersion = 7,
			SelfRedeem = 8,
			FundPayCardDelayed = 9,
			PayCard = 10
		}

        protected RelativeLayout relativeLayout1;
		protected ImageView imgHeaderBar;
		protected ImageView imgLogo;
		protected TextView lblPhoneNo;
        protected Button  btnBack;
		protected GridView gridMenuButtons;
		protected TextView lblVersion;

		/// <summary>
		/// Show only appends to this list, so calling Show twice on one instance would list every
		/// entry twice.
		/// </summary>
		private List<GridItem> GridSource = new List<GridItem>();
        /// <summary>
        /// Set by each password prompt and read by its OK handler, so only one prompt can be
        /// pending at a time.
        /// </summary>
        private View DlgView;
		private AppStep ReturnStep;
		private Activity CurrentActivity;


		public Configuration()
		{
			CurrentActivity = AppStart.MyApplication;
		}

		public void Show() {
			Layout();

		  lblVersion.Text = AppStart.VersionLabel;

            string PhoneNo = AppInfo.GetTabletNo();
			// Only a number of exactly 10 digits is formatted; any other length is shown as it is.
			// The label is hidden when the number is empty.
			lblPhoneNo.Text = string.Format("Tablet: No.{0}", PhoneNo.Length == 10 ? StringUtils.FormattedPhoneNumber(PhoneNo) : PhoneNo);
			if (StringUtils.IsNullOrEmpty(PhoneNo)) {
                lblPhoneNo.Visibility = ViewStates.Gone;
			}
			btnBack.SetBackgroundResource(Resource.Drawable.Button_Red);
			btnBack.Click += GoBack;

			// A signed-in driver gets the charge list and bank routing entries, plus voucher
			// redemption when ChargeKioskSlip is set.
			if (AppStart.MyDriverInfo.AffiliateDriverID != 0) {
				GridSource.Add(new GridItem((int)MenuGridItem.ChargeListMenu, "Eligible Charge Customers"));
				if (AppStart.MyDriverInfo.ChargeKioskSlip) {
					GridSource.Add(new GridItem((int)MenuGridItem.Voucher, "Voucher Redemption"));
				}
				GridSource.Add(new GridItem((int)MenuGridItem.BankRouting, "Bank Routing Info"));
			}

            GridSource.Add(new GridItem((int)MenuGridItem.TrainingManual, "Driver Training"));
            GridSource.Add(new GridItem((int)MenuGridItem.EnterFareManual, "Enter Fare Manually"));

            // Every pay card holder gets Pay Card. Self-Redemption also needs SelfRedemption, and
            // delayed funding needs both SelfRedemption and FundPayCardDelayed.
            if (AppStart.MyDriverInfo.HasPayCard) {
                if (AppStart.MyDriverInfo.SelfRedemption) {
					GridSource.Add(new GridItem((int)MenuGridItem.SelfRedeem, "Self-Redemption"));
					if (AppStart.MyDriverInfo.FundPayCardDelayed) {
						GridSource.Add(new GridItem((int)MenuGridItem.FundPayCardDelayed, "Fund PayCard Delayed"));
					}
				}
                GridSource.Add(new GridItem((int)MenuGridItem.PayCard, "Pay Card"));
            }

			// Admin is always listed. End Shift is listed only for a signed-in driver.
			GridSource.Add(new GridItem((int)MenuGridItem.Admin, "Admin"));

			if (AppStart.MyDriverInfo.AffiliateDriverID != 0)
				GridSource.Add(new GridItem((int)MenuGridItem.SignOut, "End Shift"));

            var MyAdapter = new CommonMenuAdapter(CurrentActivity, GridSource);
			MyAdapter.Click += SubMenuButton_Click;

            // Only a signed-in driver's grid is set to two columns; otherwise the layout's own
            // setting stays.
            if (AppStart.MyDriverInfo.AffiliateDriverID != 0) {
				gridMenuButtons.NumColumns = 2;
			}

			gridMenuButtons.Adapter = MyAdapter;
		}


		private void Layout() {
			CurrentActivity.SetContentView(Resource.Layout.ConfigurationLayout);
			relativeLayout1 = CurrentActivity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgHeaderBar = CurrentActivity.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            imgLogo = CurrentActivity.FindViewById<ImageView>(Resource.Id.imgIcon);
			lblPhoneNo = CurrentActivity.FindViewById<TextView>(Resource.Id.lblPhoneNo);
			gridMenuButtons = CurrentActivity.FindViewById<GridView>(Resource.Id.gridMenuButtons);
			lblVersion = CurrentActivity.FindViewById<TextView>(Resource.Id.lblVersion);
			btnBack = CurrentActivity.FindViewById<Button>(Resource.Id.btnBack);
        }

        private void SubMenuButton_Click(object sender, EventArgs e) {
			View CurrentView = sender as View;
			DoGridSelection(CurrentView);
        }


		private void DoGridSelection(View CurrentView) {
			CurrentView.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
			MenuGridItem MenuSelection = (MenuGridItem)(int)CurrentView.Tag;

			switch (MenuSelection) {
				case MenuGridItem.ChargeListMenu:
					GoChargeList(null, null);
					return;
				case MenuGridItem.Voucher:
					MenuGoKioskVoucher(null, null);
					return;
				case MenuGridItem.BankRouting:
					EnterBankRoutingInfo(null, null);
					return;
				case MenuGridItem.EnterFareManual:
					// Manual fare entry goes straight to its step, with no PIN.
					AppInfo.CurrentStep = AppStep.EnterDestination;
					AppStart.DisplayStep();
					return;
				case MenuGridItem.SignOut:
					SignOutFromMenu(null, null);
					return;
				case MenuGridItem.TrainingManual:
					GoTrainingManual(null, null);
					return;
				case MenuGridItem.Admin:
					GoAdmin(null, null);
					return;
				case MenuGridItem.UpdateVersion:
					AppStart.DownloadNewVersion();
					return;
				case MenuGridItem.SelfRedeem:
					GoPayCard(null, null);
					return;
				case MenuGridItem.FundPayCardDelayed:
					GoFundPayCardDelayed(null, null);
					return;
				case MenuGridItem.PayCard:
					PayCardBarcodeScanner(null, null);
					return;
			}
		}



		protected void GoBack(object sender, EventArgs eea) {
			btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            // Back always returns to the NoRide step.
            AppInfo.CurrentStep = AppStep.NoRide;
            AppStart.DisplayStep();
		}

        protected void GoLogin(object sender, EventArgs eea) {
			DriverLogin();
		}

        protected void MenuGoKioskVoucher(object sender, EventArgs eea) {
            // Voucher redemption starts from a fresh charge for the current driver, replacing the
            // shared one.
            AppStart.ChargeInfo = new ChargeInfo(AppStart.MyDriverInfo);
			AppInfo.CurrentStep = AppStep.KioskVoucher;
			AppStart.DisplayStep();
		}


        protected void SignOutFromMenu(object sender, EventArgs eea) {
            // Ending a shift clears both IDs and saves the driver, so the next start finds no one
            // signed in, and then shows the login step.
            AppStart.MyDriverInfo.AffiliateDriverID = 0;
            AppStart.MyDriverInfo.DriverID = 0;
			AppStart.SaveDriverInfoToDevice();
			AppInfo.CurrentStep = AppStep.Login;
			AppStart.DisplayStep();
		}


        private void GoTrainingManual(object sender, EventArgs e) {
			AppInfo.CurrentStep = AppStep.TrainingManual;
			AppStart.DisplayStep();
        }

        private void GoChargeList(object sender, EventArgs e) {
            // The charge list is behind the driver's PIN.
            AskPassword(AppStep.ChargeListMenu);
        }

        private void GoAdmin(object sender, EventArgs e) {
            AskAdminPassword();
        }


        private void GoPayCard(object sender, EventArgs e) {
			// Self-Redemption leads to the FundPayCard step, and Pay Card (below) leads to the
			// Barcode step, both after the PIN.
			AskPassword(AppStep.FundPayCard);
        }
        private void GoFundPayCardDelayed(object sender, EventArgs e) {
			AskPassword(AppStep.FundPayCardDelayed);
		}
        private void PayCardBarcodeScanner(object sender, EventArgs e) {
			AskPassword(AppStep.Barcode);
        }


		private void DriverLogin() {
			// Starts whatever activity handles the "DriverLogin" action and passes FromMenu as
			// true.
			var MyIntent = new Intent("DriverLogin");
			MyIntent.PutExtra("FromMenu", true);
			AppStart.MyApplication.StartActivity(MyIntent);
		}
		private void AskAdminPassword() {
            DlgView = LayoutInflater.From(CurrentActivity).Inflate(Resource.Layout.PasswordPromptView, null);
            DlgView.FindViewById<TextView>(Resource.Id.instructions).Text = "Enter Admin Password";
            EditText addressField = DlgView.FindViewById<EditText>(Resource.Id.addressField);
            addressField.Text = "";
            addressField.Hint = "Admin Password";
            AlertDialog dialog = new AlertDialog.Builder(CurrentActivity).Create();
            dialog.SetIcon(16842845);
            dialog.SetView(DlgView);
            // OK sits in the negative button slot and CANCEL in the positive one. The handlers
            // follow the labels, so OK runs AdminPasswordEntered and CANCEL only hides the
            // keyboard.
            dialog.SetButton((int)DialogButtonType.Negative, "OK", AdminPasswordEntered);
            dialog.SetButton((int)DialogButtonType.Positive, "CANCEL", HideDialogKeyboard);
            dialog.Show();
            addressField.RequestFocus();
            ShowKeyboard(addressField);
        }

		private void AdminPasswordEntered(object sender, DialogClickEventArgs e) {
			EditText addressField = DlgView.FindViewById<EditText>(Resource.Id.addressField);
			HideDialogKeyboard(sender, e);
			string Password = addressField.Text;
			// The expected password is the driver's AdminCode when it is set, and otherwise
			// Common.ADMIN_CODE from the launch intent. A mismatch shows an error and leaves the
			// menu on screen.
			if (Password != (StringUtils.IsNullOrEmpty(AppStart.MyDriverInfo.AdminCode) ? Common.ADMIN_CODE : AppStart.MyDriverInfo.AdminCode)) {
				AppStart.ShowErrorMessage("Unlock Failed", "The Password is Incorrect.");
				return;
			} else {
				AppInfo.CurrentStep = AppStep.Admin;
				AppStart.DisplayStep();
			}
		}

		private void HideDialogKeyboard(object sender, DialogClickEventArgs e) {
			AlertDialog dialog = sender as AlertDialog;
			InputMethodManager imm = CurrentActivity.GetSystemService(Context.InputMethodService) as InputMethodManager;
			// The keyboard is hidden through the pressed button's window token, so the sender must
			// be the AlertDialog itself.
			imm.HideSoftInputFromWindow(dialog.GetButton(e.Which).WindowToken, HideSoftInputFlags.None);
		}

		private void ShowKeyboard(EditText field) {
			InputMethodManager imm = CurrentActivity.GetSystemService(Context.InputMethodService) as InputMethodManager;
			imm.ShowSoftInput(field, ShowFlags.Forced);
			imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
		}

		private void AskPassword(AppStep returnstep) {
			// Kept for PinEntered, which moves to this step once the PIN matches.
			ReturnStep = returnstep;
			DlgView = LayoutInflater.From(CurrentActivity).Inflate(Resource.Layout.PasswordPromptView, null);

			DlgView.FindViewById<TextView>(Resource.Id.instructions).Text = "Enter PIN " + AppStart.MyDriverInfo.DriverName;
			EditText addressField = DlgView.FindViewById<EditText>(Resource.Id.addressField);
			addressField.Text = "";
			addressField.Hint = "PIN";
			AlertDialog dialog = new AlertDialog.Builder(CurrentActivity).Create();
			dialog.SetIcon(16842845);
			dialog.SetView(DlgView);
			dialog.SetButton((int)DialogButtonType.Negative, "OK", PinEntered);
			dialog.SetButton((int)DialogButtonType.Positive, "CANCEL", HideDialogKeyboard);

			dialog.Show();
			addressField.RequestFocus();
			ShowKeyboard(addressField);
		}

		private void PinEntered(object sender, DialogClickEventArgs e) {
			EditText addressField = DlgView.FindViewById<EditText>(Resource.Id.addressField);
			HideDialogKeyboard(sender, e);

			// The entry must equal TaxiPayPin exactly. A mismatch shows an error and leaves the
			// menu as it is.
			if (addressField.Text != AppStart.MyDriverInfo.TaxiPayPin) {
				AppStart.ShowErrorMessage("Unlock Failed", "The Password is Incorrect.");
				return;
			} else {
				AppInfo.CurrentStep = ReturnStep;
				AppStart.DisplayStep();
			}
		}

        private void EnterBankRoutingInfo(object sender, EventArgs eea) {
			// A blank profile is prepared before the PIN prompt. A driver who already has bank
			// details must first confirm the change, and only then is the PIN asked for.
			AppStart.NewDriverProfile = new DriverProfile();
			if (AppStart.MyDriverInfo.HasBankInfo) {
                AppStart.MyApplication.ShowAlert("Change Bank Routing Info", "Are You Sure You Want To Change The DEFAULT BANK ROUTING Info?",
                                                  (s, e) => {
                                                      AskPassword(AppStep.BankRouting);
                                                  }, true);
            } else {
                AskPassword(AppStep.BankRouting);
            }
		}

        private void MenuGoDriverReport(object sender, EventArgs e) {
            // Opens the device's settings screen through the standard android.settings.SETTINGS
            // action.
            Android.Content.Intent MyIntent = new Android.Content.Intent("android.settings.SETTINGS");
            AppStart.MyApplication.StartActivity(MyIntent);
        }
	}
}
