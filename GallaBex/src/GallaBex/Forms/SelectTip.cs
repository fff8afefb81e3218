/*
 * Runs a tip-selection screen inside a host Activity. Show loads the layout, wires four tip
 * buttons plus back and next, and picks percentage icons when the fare is above 10 or flat-dollar
 * icons otherwise. It also fills a one-row list with the trip total through a GenericAdapter. A
 * tip press stores the amount in the static Value, shows it, then either advances the app step or
 * switches to the other-amount step when the amount is zero. Show must run before any handler
 * fires, because CaptureControls assigns the controls the handlers use.
 */
using System;
using System.Collections.Generic;
using System.Text;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using LanvoDex;
using GallaBex.Enums;
using GallaBex.Utils;

namespace GallaBex.Forms {
	public class SelectTip {

		#region "member variables"

		/// <summary>
		/// Rows shown in lvDetails. PopulateComponents replaces this list, and the adapter's lambda
		/// reads the field, so it sees whichever list is current.
		/// </summary>
		private List<ListItem> _fareComponents = new List<ListItem>();
		// The charges
		private ChargeInfo charges;
		// The adapter for the list view
		public static GenericAdapter<ListItem> myGenericAdapter;

		// The tip value
		public static Decimal Value = new Decimal(0);
		// Tip button icons
		private int[] btnTipIcons;
		// Tip button icons for small fares
		private int[] btnTipSelectedIcons;
		/// <summary>
		/// Host activity that owns the views. It falls back to AppStart.MyApplication when none is
		/// passed.
		/// </summary>
		Activity _activity;

		#endregion

		#region "UI controls"

		protected RelativeLayout relativeLayout1;
		protected ImageView imgHeaderBar;
		protected Button btnBack;
		protected ImageView imgLogo;
		protected Button btnNext;
		protected TableLayout tableLayout1;
		protected ImageButton btnTip1;
		protected ImageButton btnTip2;
		protected ImageButton btnTip3;
		protected ImageButton btnTip4;
		protected TextView txtValue;
		protected TextView lblTitle;
		protected ListView lvDetails;
		protected TextView lblVersion;

		#endregion

		/// <summary>
		/// Every null argument falls back to an AppStart default. The icon arrays need at least
		/// four entries because Show reads indexes 0 to 3.
		/// </summary>
		public SelectTip(Activity pActivity = null, ChargeInfo pCharges = null, int[] pTipIcons = null, int[] pTipSelectedIcons = null)
		{
			_activity = pActivity ?? AppStart.MyApplication;
			charges = pCharges ?? AppStart.ChargeInfo;
			// Icon order must match the button tags: entries 0 to 2 are the presets for tags 1 to
			// 3, and entry 3 is the "other" choice.
			btnTipIcons = pTipIcons ?? new int[] { Resource.Drawable.tip20pct, Resource.Drawable.tip25pct, Resource.Drawable.tip30pct, Resource.Drawable.tipother };
			btnTipSelectedIcons = pTipSelectedIcons ?? new int[] { Resource.Drawable.tip2dollar, Resource.Drawable.tip3dollar, Resource.Drawable.tip4dollar, Resource.Drawable.tipother };
		}

		public void Show()
		{
			//connect components and capture UI controls
			CaptureControls();

			btnBack.SetBackgroundResource(Resource.Drawable.btn_back);
			btnNext.SetBackgroundResource(Resource.Drawable.btn_next);

			// Assign the click events
			btnTip1.Click += OnButtonClick;
			btnTip2.Click += OnButtonClick;
			btnTip3.Click += OnButtonClick;
			btnTip4.Click += OnButtonClick;

			//Next/back buttons
			btnBack.Click += OnBackClick;
			btnNext.Click += OnNextClick;
			// Next stays hidden, so moving forward happens only through a tip button or the
			// other-amount step.
			btnNext.Visibility = ViewStates.Gone;

			// Assign the image resource
			if (charges.Fare > 10) {
				// The check is strictly greater than 10, so a fare of exactly 10 gets the dollar
				// icons. OnButtonClick uses the same test and must stay in step with this one.
				btnTip1.SetImageResource(btnTipIcons[0]);
				btnTip2.SetImageResource(btnTipIcons[1]);
				btnTip3.SetImageResource(btnTipIcons[2]);
				btnTip4.SetImageResource(btnTipIcons[3]);
			} else {
				btnTip1.SetImageResource(btnTipSelectedIcons[0]);
				btnTip2.SetImageResource(btnTipSelectedIcons[1]);
				btnTip3.SetImageResource(btnTipSelectedIcons[2]);
				btnTip4.SetImageResource(btnTipSelectedIcons[3]);
			}

			// Version number
			lblVersion.Text = AppStart.VersionLabel;

			// Builds the row list before the adapter is created and attached.
			PopulateComponents();

			//Binding the data to my generic adapter
			myGenericAdapter = new GenericAdapter<ListItem>(this._activity, Resource.Layout.receipt_row, () => _fareComponents, true);

			//Finally, populate the list
			lvDetails.Adapter = myGenericAdapter;				
		}


		private void CaptureControls()
		{
			// Replaces the activity's content with the tip layout. The FindViewById calls below
			// depend on this having run first.
			_activity.SetContentView(Resource.Layout.select_tip);

            relativeLayout1 = _activity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgHeaderBar = _activity.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            btnBack = _activity.FindViewById<Button>(Resource.Id.btnBack);
            imgLogo = _activity.FindViewById<ImageView>(Resource.Id.imgLogo);
            btnNext = _activity.FindViewById<Button>(Resource.Id.btnNext);
            tableLayout1 = _activity.FindViewById<TableLayout>(Resource.Id.tableLayout1);
            btnTip1 = _activity.FindViewById<ImageButton>(Resource.Id.btnTip1);
            btnTip2 = _activity.FindViewById<ImageButton>(Resource.Id.btnTip2);
            btnTip3 = _activity.FindViewById<ImageButton>(Resource.Id.btnTip3);
            btnTip4 = _activity.FindViewById<ImageButton>(Resource.Id.btnTip4);
            txtValue = _activity.FindViewById<TextView>(Resource.Id.txtValue);
            lblTitle = _activity.FindViewById<TextView>(Resource.Id.lblTitle);
            lvDetails = _activity.FindViewById<ListView>(Resource.Id.lvDetails);
            lblVersion = _activity.FindViewById<TextView>(Resource.Id.lblVersion);
		}


		private void OnNextClick(object c, EventArgs e)
		{
			AppStart.ProcessStep(true);
		}


		private void OnBackClick(object c, EventArgs e)
		{
			// Gives feedback even when the global haptic setting is off, then steps the app
			// backwards.
			btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
			AppStart.ProcessStep(false);
		}

        private void OnButtonClick(object c, EventArgs e)
        {
            // Feedback always comes from btnTip1, whichever button was pressed.
            btnTip1.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            // The button's Tag must hold a numeric string, otherwise the conversion throws. Tags 1
            // to 3 pick a preset, and any other number, such as 4, falls to the zero "Other" case.
            int tag = Convert.ToInt32((c as ImageButton).Tag.ToString());
            if (charges.Fare > 10) {
                switch (tag) {
                    // 20%
                    case 1:
                        Value = new Decimal(20);
                        break;
                    // 25%
                    case 2:
                        Value = new Decimal(25);
                        break;
                    // 30%
                    case 3:
                        Value = new Decimal(30);
                        break;
                    // Other
                    default:
                        Value = new Decimal(0);
                        break;
                }
                // The percentage is applied to TotalChargeForTip rather than to Fare. For example,
                // a total of 33.33 at 30% gives 9.999, which the next line turns into 10.00.
                Decimal tip = charges.TotalChargeForTip() * (Value / 100);
                // Formatting to "N2" and parsing back rounds to two decimals under the current
                // culture, so group separators round-trip as well.
                Value = Convert.ToDecimal(tip.ToString("N2"));
            } else {
                switch (tag) {
                    // $2
                    case 1:
                        // In the small-fare branch the tip is a flat dollar amount, not scaled by
                        // any total.
                        Value = new Decimal(2);
                        break;
                    // $3
                    case 2:
                        Value = new Decimal(3);
                        break;
                    // $4
                    case 3:
                        Value = new Decimal(4);
                        break;
                    // Other
                    default:
                        Value = new Decimal(0);
                        break;
                }
            }
            // Shows the chosen amount to two decimals through a resource format string, which must
            // contain a {0} placeholder.
            txtValue.Text = String.Format(_activity.GetString(Resource.String.selecttip_msg_txtvalue_can_be_modified), Value.ToString("N2"));
            // Without a tip amount, go to the other-amount step. Otherwise, go on with the payment
            if (Value != 0) {
                // Any non-zero amount moves on. Zero comes from the "Other" tag or from a
                // percentage of a zero total, and both lead to the TipOther step.
                AppStart.ProcessStep(true);
            } else {
                // Change the appstep
                AppInfo.CurrentStep = AppStep.TipOther; 
                // Display the other frag
                AppStart.DisplayStep();  
            }
        }


		// This method populates the list with the trip total row
		private void PopulateComponents() {

			_fareComponents = new List<ListItem>();

            // Reads AppStart.ChargeInfo directly rather than the charges field, so a ChargeInfo
            // passed to the constructor does not change this row.
            _fareComponents.Add(new ListItem() { Selectable = false, Title = "TOTAL TRIP", Value = AppStart.ChargeInfo.TotalBase, Type = ConfirmBaseType.Fare });
		}


		/// <summary>
		/// Returns the same list instance that the adapter's lambda reads.
		/// </summary>
		private List<ListItem> getData() {
			return _fareComponents;
		}

        #region GenericList Class

        //Each row in the list - required for Generic Adapter
        public class ListItem : IViewFillable {
            public String Title { get; set; }
            public Decimal Value { get; set; }
            public Boolean Selectable { get; set; }
            public Boolean LargerFont { get; set; }
            public ConfirmBaseType Type { get; set; }

            /// <summary>
            /// Fills one row of the receipt_row layout, which must contain lblTitle, lblValue and
            /// imgItemSettings. LargerFont switches both labels from 40 to 44 sp, and the settings
            /// icon is shown only for Selectable rows.
            /// </summary>
            public void FillView(View v) {
                TextView lblTitle = v.FindViewById<TextView>(Resource.Id.lblTitle);
                TextView lblValue = v.FindViewById<TextView>(Resource.Id.lblValue);
                ImageView imgItemSettings = v.FindViewById<ImageView>(Resource.Id.imgItemSettings);
                lblTitle.Text = Title;
                lblValue.Text = Value.ToString("N2");
                if (LargerFont) {
                    lblTitle.SetTextSize(ComplexUnitType.Sp, 44);
                    lblValue.SetTextSize(ComplexUnitType.Sp, 44);
                } else {
                    lblTitle.SetTextSize(ComplexUnitType.Sp, 40);
                    lblValue.SetTextSize(ComplexUnitType.Sp, 40);
                }
                if (Selectable) {
                    imgItemSettings.Visibility = ViewStates.Visible;
                } else {
                    imgItemSettings.Visibility = ViewStates.Gone;
                }
            }
        }
        #endregion
    }
}
