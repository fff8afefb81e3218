/*
 * Shows the pay card funding screen, filling placeholders in its layout text from the static
 * funding info and the driver's settings. MyFundingInfo must be assigned before Show, which reads
 * it without a null check. Show inflates the views, formats each message using the view's own
 * inflated text as the format template, then decides which of the fee, delay, confirm and warning
 * elements appear. The OK button moves the app to the funding confirmation step, and the back
 * button leaves through ProcessStep.
 */
using System;
using Android.Views;
using Android.Widget;
using System.Linq;
using GallaBex.Enums;
using MobileTransWebAPI.Models;
using LanvoDex;

namespace GallaBex.Forms
{
    public class FundPayCard
    {
		public static FundingPayCardInfo MyFundingInfo;

		protected RelativeLayout relativeLayout1;

		protected ImageView imgLogo;

		protected TextView lblMessage;

		protected TextView tvDriverFee;

		protected TextView tvMessage;

		protected TextView tvMessage2;

		protected TextView tvMessageDelayed;
		protected TextView tvPaymentWarning;

		protected ImageView btnBack;

		protected ImageView btnOk;

		private Android.App.Activity activity = AppStart.MyApplication;

        public void Show()
		{
			InitializeViews();
			// The fee line is shown only for a positive fee on funding that is not delayed;
			// otherwise it is hidden and the delayed notice may appear instead.
			if (AppStart.MyDriverInfo.SelfRedemptionFee > decimal.Zero && !MyFundingInfo.DelayedFunding)
			{
				// Cents are shown only when the fee's text has a nonzero part after the dot: 12.50
				// splits to "50", giving "$12.50", while 15.00 splits to "00", parses to 0 and
				// uses the whole-dollar format, giving "$15".
				tvDriverFee.Text = string.Format(tvDriverFee.Text, (Convert.ToInt32(AppStart.MyDriverInfo.SelfRedemptionFee.ToString().Split('.').Last()) != 0) ? ("$" + AppStart.MyDriverInfo.SelfRedemptionFee.ToString("#,##0.#0;($#,##0.#0);Zero")) : AppStart.MyDriverInfo.SelfRedemptionFee.ToString("$#,##0;($#,##0);Zero"));
			}
			else
			{
				tvDriverFee.Visibility = ViewStates.Invisible;
				// The delayed notice is filled and shown only for a positive hour count; zero or
				// less leaves it untouched.
				if (AppStart.MyDriverInfo.FundPayCardDelayedMinusHours > 0)
				{
					tvMessageDelayed.Text = string.Format(tvMessageDelayed.Text, AppStart.MyDriverInfo.FundPayCardDelayedMinusHours);
					tvMessageDelayed.Visibility = ViewStates.Visible;
				}
			}
			// Both counts replace a placeholder in the text the layout supplies, which works
			// because InitializeViews has just inflated fresh views.
			tvMessage.Text = string.Format(tvMessage.Text, MyFundingInfo.PayCardLoadsAvailable);
			tvMessage2.Text = string.Format(tvMessage2.Text, MyFundingInfo.VouchersAvailableForPayment);
			btnBack.Click += new EventHandler(BtnBack_Click);
			btnOk.Click += new EventHandler(BtnOk_Click);
			// Confirmation is offered only when at least one load is available and the total
			// payout is nonzero.
			if (MyFundingInfo.PayCardLoadsAvailable == 0 || MyFundingInfo.TotalVoucherPayout == decimal.Zero)
			{
				btnOk.Visibility = ViewStates.Gone;
			}
			// The warning appears once the funding account amount is at or below the threshold, so
			// 100 against a threshold of 100 shows it and 101 hides it.
			tvPaymentWarning.Visibility = (MyFundingInfo.FundingAcctAmt <= MyFundingInfo.DisplayFundingMsgAt) ? ViewStates.Visible : ViewStates.Gone;
		}

		private void BtnOk_Click(object sender, EventArgs e)
		{
			btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
			// The step is set before DisplayStep is called so the display call sees the
			// confirmation step.
			AppInfo.CurrentStep = AppStep.FundPayCardConfirmation;
			AppStart.DisplayStep();
		}

		private void BtnBack_Click(object sender, EventArgs e)
		{
			btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
			AppInfo.Kjg8n6XkW();
			AppStart.ProcessStep(false);
		}

		private void InitializeViews()
		{
			activity.SetContentView(Resource.Layout.FundPayCard);
			relativeLayout1 = activity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
			imgLogo = activity.FindViewById<ImageView>(Resource.Id.imgLogo);
			lblMessage = activity.FindViewById<TextView>(Resource.Id.lblMessage);
			tvDriverFee = activity.FindViewById<TextView>(Resource.Id.tvDriverFee);
			tvMessage = activity.FindViewById<TextView>(Resource.Id.tvMessage);
			tvMessage2 = activity.FindViewById<TextView>(Resource.Id.tvMessage2);
			tvMessageDelayed = activity.FindViewById<TextView>(Resource.Id.tvMessageDelayed);
			tvPaymentWarning = activity.FindViewById<TextView>(Resource.Id.tvPaymentWarning);
			btnBack = activity.FindViewById<ImageView>(Resource.Id.btnBack);
			btnOk = activity.FindViewById<ImageView>(Resource.Id.btnOk);
		}

		public FundPayCard()
		{
		}
	}
}
