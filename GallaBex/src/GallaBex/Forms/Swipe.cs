/*
 * Shows the fare confirmation screen before a card swipe: it works out the service fee, lists the
 * charge lines from AppStart.ChargeInfo in a ListView and shows the version label. Show picks the
 * portrait or landscape layout. Then div_HelpMsg stores TPFee on the shared ChargeInfo before
 * GetChargeInfo builds the rows, so the fee row and the fee message both reflect the fee just
 * computed. The static adapter reads the rows through getDetails, and each ListItem draws itself
 * into a row view. Back calls AppStart.ProcessStep(false).
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GallaBex.Controls;
using GallaBex.Utils;
using LanvoDex;
using GallaBex.Enums;

namespace GallaBex.Forms
{
    public class Swipe
    {
        Activity m_activity = AppStart.MyApplication;

        List<ListItem> details;

        /// <summary>
        /// Static, so it is shared by every Swipe instance and replaced on each Show.
        /// </summary>
        public static GenericAdapter<ListItem> myGenericAdapter ;

		protected RelativeLayout relativeLayout1;
		protected ImageView imgHeaderBar;
		protected Button btnBack;
		protected ImageView imgLogo;
		protected ListView lvDetails;
		protected TextView lblFeeMsg;
		protected ImageView imgSwipeToCharge;
		protected TextView lblVersion;

		public void Show()
        {
			loadComponents();
			div_HelpMsg();

            btnBack.Click += btnBack_Click;

            GetChargeInfo();
            // The adapter receives getDetails rather than the list itself, and that method returns
            // the details field as GetChargeInfo just filled it.
            myGenericAdapter = new GenericAdapter<ListItem>(m_activity, Resource.Layout.row_charge, getDetails, true);
            
            lvDetails.Adapter = myGenericAdapter;

            lblVersion.Text = AppStart.VersionLabel;

            AppStart.HidePleaseWait();
        }

        void btnBack_Click(object sender, EventArgs e)
        {
            btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            AppStart.ProcessStep(false);
        }

		void div_HelpMsg ()
		{
			// The fee is computed from TotalWithTip and written back to the shared ChargeInfo,
			// where GetChargeInfo and the signature screen's total text read it.
			AppStart.ChargeInfo.TPFee = AppStart.ChargeInfo.GetMelvaVoFee(AppStart.ChargeInfo.TotalWithTip);

			if (AppStart.ChargeInfo.TPFee <= 0) {
				lblFeeMsg.Visibility = ViewStates.Gone;
			} else {
				btnBack.SetBackgroundResource (Resource.Drawable.btnCancel);
				AppStart.ChargeInfo.TPFee = AppStart.ChargeInfo.GetMelvaVoFee (AppStart.ChargeInfo.TotalWithTip);
				// The label's layout text serves as the format template, and its placeholder
				// receives the fee as currency. The layout is reloaded on each Show, so the
				// template is fresh each time.
				lblFeeMsg.Text = string.Format (lblFeeMsg.Text, AppStart.ChargeInfo.TPFee.ToString ("C"));
			}
		}

        private List<ListItem> getDetails()
        {
            return details;
        }

        private void GetChargeInfo()
        {
            ChargeInfo ChargeInfo = AppStart.ChargeInfo;

            // Rows come out in a fixed order: fare, then misc fee and tolls only when nonzero
            // (negatives included), then tip, then service fee only when positive, then total, so
            // there are four to six rows. For example, a nonzero misc fee with zero tolls and a
            // zero fee gives fare, misc fee, tip and total.
            details = new List<ListItem>();

            details.Add(new ListItem { Title = ChargeInfo.FlatRate ? m_activity.GetString(Resource.String.FlatRate) : m_activity.GetString(Resource.String.CL1), Value = ChargeInfo.Fare, Type = ConfirmBaseType.Fare, Selectable = false });

            if (ChargeInfo.MiscFee != 0)
                details.Add(new ListItem { Title = m_activity.GetString(Resource.String.CL4), Value = ChargeInfo.MiscFee, Type = ConfirmBaseType.MiscFee, Selectable = false });

            if (ChargeInfo.Tolls != 0)
                details.Add(new ListItem { Title = m_activity.GetString(Resource.String.CL3), Value = ChargeInfo.Tolls, Type = ConfirmBaseType.Tolls, Selectable = false });

            details.Add(new ListItem { Title = m_activity.GetString(Resource.String.CL21), Value = ChargeInfo.Gratuity, Type = ConfirmBaseType.Tip, Selectable = false });

            if (ChargeInfo.TPFee > 0)
                details.Add(new ListItem { Title = m_activity.GetString(Resource.String.CL20), Value = ChargeInfo.TPFee, Type = ConfirmBaseType.ServiceFee, Selectable = false});

            details.Add(new ListItem { Title = m_activity.GetString(Resource.String.TotalCharge), Value = ChargeInfo.TotalCharge, Type = ConfirmBaseType.Total, Selectable = false });
        }

		private void loadComponents() {
			// A portrait screen loads the portrait layout; any other loads landscape.
			if (m_activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
				loadPortrait();
			else
				loadLandscape();
		}

		private void loadPortrait() {
			m_activity.SetContentView(Resource.Layout.layout_confirm_fare);
			loadControlsPortrait();
		}

		private void loadLandscape() {
			m_activity.SetContentView(Resource.Layout.layout_confirm_fare_1);
			loadControlsLandscape();
		}

		private void loadControlsPortrait() {
			relativeLayout1 = m_activity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
			imgHeaderBar = m_activity.FindViewById<ImageView>(Resource.Id.imgMasterHeaderBar);
			btnBack = m_activity.FindViewById<Button>(Resource.Id.btnMasterBack);
			imgLogo = m_activity.FindViewById<ImageView>(Resource.Id.imgMasterLogo);

			lvDetails = m_activity.FindViewById<ListView>(Resource.Id.lvCLChargeInfo);
			lblFeeMsg = m_activity.FindViewById<TextView>(Resource.Id.lblCLFeeMessage);
			imgSwipeToCharge = m_activity.FindViewById<ImageView>(Resource.Id.imgCLSwipeToContinue);
			lblVersion = m_activity.FindViewById<TextView>(Resource.Id.lblCLVersion);
		}


		private void loadControlsLandscape() {

			relativeLayout1 = m_activity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
			lblFeeMsg = m_activity.FindViewById<TextView>(Resource.Id.lblCLFeeMessage);
			imgSwipeToCharge = m_activity.FindViewById<ImageView>(Resource.Id.imgCLSwipeToContinue);
			imgHeaderBar = m_activity.FindViewById<ImageView>(Resource.Id.imgMasterHeaderBar);
			btnBack = m_activity.FindViewById<Button>(Resource.Id.btnMasterBack);
			imgLogo = m_activity.FindViewById<ImageView>(Resource.Id.imgMasterLogo);
			lvDetails = m_activity.FindViewById<ListView>(Resource.Id.lvCLChargeInfo);
			lblVersion = m_activity.FindViewById<TextView>(Resource.Id.lblCLVersion);
		}



        /// <summary>
        /// One row of the charge list. FillView copies its values into a row view that must contain
        /// txtTitle, txtValue and imgSelected.
        /// </summary>
        public class ListItem : IViewFillable
        {
            public string Title { get; set; }
            public decimal Value { get; set; }
            public bool Selectable { get; set; }
            public bool LargerFont { get; set; }
            public ConfirmBaseType Type { get; set; }
			

			public void  FillView(View v)
            {
				

                TextView t = v.FindViewById<TextView>(Resource.Id.txtTitle);
                t.Text = Title;

                t = v.FindViewById<TextView>(Resource.Id.txtValue);
                // Passengers are shown as a plain whole number, so 3 shows as 3. Every other type
                // is shown as currency in the current culture, so 12.5 shows as $12.50 under US
                // English.
                t.Text = Value.ToString(Type== ConfirmBaseType.Passengers? "0": "C");

                ImageView txtImage = v.FindViewById<ImageView>(Resource.Id.imgSelected);

                if (Selectable)
                    txtImage.Visibility = ViewStates.Visible;
                else
                    txtImage.Visibility = ViewStates.Gone;

                // At this point t is the value text. Both the value and the title get 44 sp when
                // LargerFont is set and 40 sp otherwise, so each fill sets the size explicitly
                // either way.
                if (LargerFont)
                {
                    t.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                    t = v.FindViewById<TextView>(Resource.Id.txtTitle);
                    t.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                }
                else
                {
                    t.SetTextSize(Android.Util.ComplexUnitType.Sp, 40);
                    t = v.FindViewById<TextView>(Resource.Id.txtTitle);
                    t.SetTextSize(Android.Util.ComplexUnitType.Sp, 40);
                }

            }
        }

    }
}
