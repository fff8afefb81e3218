/*
 * Builds the fare confirmation screen for the current charge. It loads the layout into the shared
 * activity, turns the amounts on AppStart.ChargeInfo into rows of labels and amounts shown through
 * a GenericAdapter, and hooks up the Back and Charge buttons. A ten-second timer runs while the
 * screen is up, and if it elapses while AppInfo.CurrentStep is still ConfirmTotal, the app moves
 * to the NoRide step. Each button handler stops the timer before it navigates. Charge sends the
 * user to card entry when there is no voucher number, and otherwise starts the charge directly.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using LanvoDex;
using System.Timers;
using GallaBex.Enums;
using GallaBex.Utils;

namespace GallaBex.Forms
{
    public class ConfirmTotal
    {
        #region " Class Variables "

        /// <summary>
        /// Rows for the list view; SetupFields replaces this list on every Show, and GetData hands
        /// the current instance to the adapter.
        /// </summary>
        List<ListItem> myList = new List<ListItem>();

        /// <summary>
        /// Static, so it holds the adapter built by the most recent Show of any instance, and
        /// SetupFields reassigns it each time.
        /// </summary>
        public static GenericAdapter<ListItem> myGenericAdapter;
        /// <summary>
        /// Inactivity timer created and started by SetupEvents; the click handlers and TimerTick
        /// disable it so it stops firing once the screen is left.
        /// </summary>
        public Timer MyTimer;

        protected RelativeLayout relativeLayout1;
        protected ImageView imgHeaderBar;
        protected Button btnBack;
        protected ImageView imgLogo;
        protected ListView lvDetails;
        protected Button btnCharge;
        protected TextView lblVersion;
        protected TextView lblFeeMsg;

        private Activity myActivity;

        #endregion

        #region " Initialization "

        public void Show()
        {
            // The order matters: LoadLayout sets myActivity and the view fields that SetupFields
            // and SetInitialState use, and SetupEvents starts the timer only after the buttons are
            // wired.
            LoadLayout();
            SetupFields();
            SetInitialState();
            AddClickEvents();
            SetupEvents();
        }

        #endregion

        #region " Class Events "
        /// <summary>
        /// Back button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event arguements</param>
        void btnBack_Click(object sender, EventArgs e)
        {
            // Stopped first so that a pending tick cannot switch the screen to NoRide while this
            // navigation runs.
            MyTimer.Enabled = false;
            btnBack.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);
            // Passes false, the same call DataEntry's Cancel uses to go back a step.
            AppStart.ProcessStep(false);
        }


        /// <summary>
        /// Charge button was clicked
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event arguements</param>
        void btnCharge_Click(object sender, EventArgs e)
        {
            // As with Back, the timer is stopped before any navigation.
            MyTimer.Enabled = false;
            btnCharge.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);
            // Without a voucher number the flow moves to the CardNumber step, so card details are
            // entered first; with a voucher number the charge starts straight from this screen.
            if (string.IsNullOrEmpty(AppStart.ChargeInfo.VoucherNo))
            {
                AppInfo.CurrentStep = AppStep.CardNumber;
                AppStart.DisplayStep();
            }
            else
            {
                // The wait display is put up before ChargeCard is called.
                AppStart.ShowPleaseWait();
                AppStart.ChargeInfo.ChargeCard();
            }
        }

        #endregion

        #region " Class Procedures "
        /// <summary>
        /// Return to the no ride screen when the timer expires
        /// </summary>
        void TimerTick(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the work is
            // marshalled to the UI thread before it touches the timer or changes the screen; a
            // failure of the RunOnUiThread call itself is only written to the console.
            try
            {
                AppStart.MyApplication.RunOnUiThread(delegate
                {
                    // A System.Timers.Timer repeats by default, so it is disabled here to make the
                    // timeout act once.
                    MyTimer.Enabled = false;
                    // The user may have left this screen before the queued delegate runs; without
                    // this check a late tick would pull them out of whatever step they are on.
                    if (AppInfo.CurrentStep == AppStep.ConfirmTotal)
                    {
                        AppInfo.CurrentStep = AppStep.NoRide;
                        AppStart.DisplayStep();
                    }
                });
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Setup the class fields using values in the charge info
        /// </summary>
        void SetupFields()
        {
            // Rows are added in a fixed order: voucher (if any), fare, admin fee, tolls, gratuity,
            // service fee and total. Admin fee, tolls and gratuity appear whenever they are
            // non-zero, negative values included, while the service fee appears only when it is
            // positive. For example, a fare of 20.00 with 3.00 gratuity, no tolls and no fee gives
            // Fare, Gratuity and Total rows, and the fare row is titled Flat Fare when FlatRate is
            // set.
            myList = new List<ListItem>();

            // The Total row shows charge.TotalCharge as ChargeInfo computes it, not a sum of these
            // rows. The adapter gets GetData as a delegate, so it reads myList through this
            // instance, and every row is built with Selectable false, so FillView hides the select
            // image on all of them.
            ChargeInfo charge = AppStart.ChargeInfo;

            // The service fee is worked out from the current amounts, so its row and the total
            // match what is charged.
            charge.TPFee = charge.GetMelvaVoFee(charge.TotalWithTip);

            #region " Voucher Number "
            //Voucher Number
            if (!string.IsNullOrEmpty(charge.VoucherNo))
            {
                // The voucher row fills ValueString, so FillView shows the text as entered instead
                // of formatting Value.
                myList.Add(new ListItem() { Selectable = false, Title = "Voucher", ValueString = charge.VoucherNo, Type = ConfirmBaseType.VoucherNo });
            }
            #endregion

            #region " Fare "
            //The fare itself
            myList.Add(new ListItem() { Selectable = false, Title = (charge.FlatRate) ? "Flat Fare" : "Fare", Value = charge.Fare, Type = ConfirmBaseType.Fare });
            #endregion

            #region " Misc Free "
            //Admin Fee
            if (charge.MiscFee != 0)
                myList.Add(new ListItem() { Selectable = false, Title = "Admin Fee", Value = charge.MiscFee, Type = ConfirmBaseType.MiscFee });
            #endregion

            #region " Tolls "
            //Any Tolls
            if (charge.Tolls != 0)
                myList.Add(new ListItem() { Selectable = false, Title = "Tolls", Value = charge.Tolls, Type = ConfirmBaseType.Tolls });
            #endregion

            #region " Gratuity "
            //Tip amount
            if (charge.Gratuity != 0)
                myList.Add(new ListItem() { Selectable = false, Title = "Gratuity", Value = charge.Gratuity, Type = ConfirmBaseType.Tip });
            #endregion

            #region " Service Fee "
            //Any MelvaVo Fee
            if (charge.TPFee > 0)
                myList.Add(new ListItem() { Selectable = false, Title = "Service Fee", Value = charge.TPFee, Type = ConfirmBaseType.ServiceFee });
            #endregion

            #region " Total "
            //Post Total
            myList.Add(new ListItem() { Selectable = false, Title = "Total", Value = charge.TotalCharge, Type = ConfirmBaseType.Total });
            #endregion

            //Create the list adapter
            myGenericAdapter = new GenericAdapter<ListItem>(myActivity, Resource.Layout.listitem_detail, new Func<IList<ListItem>>(GetData), true);
        }

        /// <summary>
        /// Set the initial state of the display
        /// </summary>
        void SetInitialState()
        {
            //Display the Disclaimer
            lblFeeMsg.Text = string.Format(lblFeeMsg.Text, AppStart.ChargeInfo.TPFee.ToString("N2"));

            //Display the version
            lblVersion.Text = AppStart.VersionLabel;

            //Set the listview to the adapter
            lvDetails.Adapter = myGenericAdapter;
        }

        #endregion

        private void LoadLayout()
        {
            myActivity = AppStart.MyApplication;

            // SetContentView replaces the whole view on every Show, so lblFeeMsg.Text holds the
            // layout's original text again. SetInitialState depends on that, because it uses this
            // text as a format string and fills its placeholder with the service fee formatted N2.
            myActivity.SetContentView(Resource.Layout.activity_confirmtotal);
            relativeLayout1 = myActivity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgHeaderBar = myActivity.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            btnBack = myActivity.FindViewById<Button>(Resource.Id.btnBack);
            imgLogo = myActivity.FindViewById<ImageView>(Resource.Id.imgLogo);
            lvDetails = myActivity.FindViewById<ListView>(Resource.Id.listView1);
            btnCharge = myActivity.FindViewById<Button>(Resource.Id.btnCharge);
            lblVersion = myActivity.FindViewById<TextView>(Resource.Id.lblVersion);
            lblFeeMsg = myActivity.FindViewById<TextView>(Resource.Id.lblFeeMsg);
        }

        #region " List Adapter Routines "
        /// <summary>
        /// One row of the confirmation list; FillView copies it into a row view built from
        /// listitem_detail, which is expected to contain lblTitle, lblValue and btnSelect.
        /// </summary>
        public class ListItem : IViewFillable
        {
            public string Title { set; get; }
            public decimal Value { set; get; }
            public string ValueString { set; get; }
            public bool Selectable { set; get; }
            public bool LargerFont { set; get; }
            public ConfirmBaseType Type { set; get; }

            public void FillView(View v)
            {
                //Setup the objects
                TextView myLblTitle = v.FindViewById<TextView>(Resource.Id.lblTitle);
                TextView myLblValue = v.FindViewById<TextView>(Resource.Id.lblValue);

                //Set the title
                myLblTitle.Text = Title;

                //Set the Value
                if (!StringUtils.IsNullOrEmpty(ValueString))
                {
                    myLblValue.Text = ValueString;
                }
                else
                {
                    // Used only when ValueString is null or empty. Passengers rows use N0 and
                    // every other type uses N2, so 12.5 shows as 12.50, while a Passengers value
                    // of 3 shows as 3.
                    myLblValue.Text = this.Value.ToString((this.Type == ConfirmBaseType.Passengers) ? "N0" : "N2");
                }

                ImageView myBtnSelect = v.FindViewById<ImageView>(Resource.Id.btnSelect);

                //Set the font size
                myLblTitle.SetTextSize(ComplexUnitType.Sp, 40f);
                // Both labels are reset to 40sp before the LargerFont check, so the final size
                // depends only on this item, with 44sp when LargerFont is set, and not on what the
                // view held before.
                myLblValue.SetTextSize(ComplexUnitType.Sp, 40f);
                if (LargerFont)
                {
                    myLblTitle.SetTextSize(ComplexUnitType.Sp, 44f);
                    myLblValue.SetTextSize(ComplexUnitType.Sp, 44f);
                }

                //Show the select button
                if (!Selectable)
                {
                    // Gone rather than Invisible, so the hidden image takes no space in the row.
                    myBtnSelect.Visibility = ViewStates.Gone;
                }
                else
                {
                    myBtnSelect.Visibility = ViewStates.Visible;
                }
            }
        }

        private IList<ListItem> GetData()
        {
            // Returns the live list, not a copy, so the adapter sees whatever SetupFields last
            // built.
            return myList;
        }
        #endregion // List Adapter Routines

        private void SetupEvents()
        {
            //Set the instance timer
            MyTimer = new Timer(10000);

            //Add the event
            MyTimer.Elapsed += new ElapsedEventHandler(TimerTick);

            //Start the timer
            MyTimer.Start();
        }

        /// <summary>
        /// Handlers are attached to the views of the layout that LoadLayout just inflated, so each
        /// Show wires fresh buttons.
        /// </summary>
        private void AddClickEvents()
        {
            btnBack.SetBackgroundResource(Resource.Drawable.pixelbackbutton);

            #region " Back Button "
            btnBack.Click += new EventHandler(btnBack_Click);
            #endregion

            #region " Charge Button "
            btnCharge.SetBackgroundResource(Resource.Drawable.pixelchargebutton);
            btnCharge.Click += new EventHandler(btnCharge_Click);
            #endregion //Charge Button
        }


    }
}
