/*
 * Shows the screen that follows an approved charge, reading the shared AppStart.ChargeInfo and
 * AppStart.ChargeResult. Show loads the layout, looks up its views, builds the detail rows through
 * SetListData, wires the buttons and starts a timer. A store-and-forward charge is appended to the
 * application's stored list, and the screen switches to a reduced OK view. The buttons move the
 * app on by setting AppInfo.CurrentStep and calling AppStart.DisplayStep, or by calling
 * AppStart.ProcessStep. If the step is still ChargeApproved when the timer elapses, the app moves
 * to NoRide. ListItem fills each row view for the list adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.Graphics.Drawables;
using Android.Graphics;

using System.Timers;

using LanvoDex;
using GallaBex.Utils;
using GallaBex.Enums;

namespace GallaBex.Forms
{
    public class ChargeApproved
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the handler must move its work
        /// onto the UI thread.
        /// </summary>
        public Timer MyTimer;
        List<ChargeApproved.ListItem> ListItems;
        /// <summary>
        /// Static, so it is shared by every instance, and each Show replaces it.
        /// </summary>
        public static GenericAdapter<ChargeApproved.ListItem> myGenericAdapter;
        private Activity _activity;

        protected ImageView imgLogo;
        protected TextView lblApproved;
        protected ListView lvDetails;
        protected TableLayout tblReceipt;
        protected TableRow tableRow1;
        protected Button btnNoThanks;
        protected Button btnPrint;
        protected Button btnEmail;
        protected Button btnSMS;
        protected TextView lblReceipt;
        protected Button btnOK;
        protected TextView lblApprovedSF;
        protected TextView lblVersion;


        /// <summary>
        /// A null activity falls back to AppStart.MyApplication. A null timer becomes a new 10000
        /// ms timer, which does not run until Show starts it.
        /// </summary>
        public ChargeApproved(Activity pActivity = null, Timer pTimer = null)
        {
            _activity = pActivity ?? AppStart.MyApplication;
            MyTimer = pTimer ?? new Timer(10000);
        }

        public void Show()
        {
            // This must come before the FindViewById calls, which search the layout set here.
            _activity.SetContentView(Resource.Layout.ChargeApproved);

            imgLogo = _activity.FindViewById<ImageView>(Resource.Id.imgLogo);
            lblApproved = _activity.FindViewById<TextView>(Resource.Id.lblApproved);
            lvDetails = _activity.FindViewById<ListView>(Resource.Id.lvDetails);

            tblReceipt = _activity.FindViewById<TableLayout>(Resource.Id.tblReceipt);
            tableRow1 = _activity.FindViewById<TableRow>(Resource.Id.tableRow1);

            btnNoThanks = _activity.FindViewById<Button>(Resource.Id.btnNoThanks);
            btnPrint = _activity.FindViewById<Button>(Resource.Id.btnPrint);
            btnEmail = _activity.FindViewById<Button>(Resource.Id.btnEmail);
            btnSMS = _activity.FindViewById<Button>(Resource.Id.btnSMS);
            lblReceipt = _activity.FindViewById<TextView>(Resource.Id.lblReceipt);
            btnOK = _activity.FindViewById<Button>(Resource.Id.btnOK);

            lblApprovedSF = _activity.FindViewById<TextView>(Resource.Id.lblApprovedSF);

            lblVersion = _activity.FindViewById<TextView>(Resource.Id.lblVersion);

            // This runs after the lookups because, for store-and-forward charges, it changes
            // tblReceipt, btnOK, lblReceipt, lblApproved and lblApprovedSF.
            SetListData();

            lblVersion.Text = AppStart.VersionLabel;

            btnNoThanks.SetBackgroundResource(Resource.Drawable.buttonRound);
            btnEmail.SetBackgroundResource(Resource.Drawable.buttonRound);
            btnPrint.SetBackgroundResource(Resource.Drawable.buttonRound);
            btnSMS.SetBackgroundResource(Resource.Drawable.buttonRound);
            btnOK.SetBackgroundResource(Resource.Drawable.buttonRound);

            // The No Thanks and OK buttons share OnSelection.
            btnPrint.Visibility = ViewStates.Gone;
            btnNoThanks.Click += OnSelection;
            btnOK.Click += OnSelection;
            btnEmail.Click += OnEmail;
            btnSMS.Click += OnSMS;

            // A test card replaces the approved text and plays no sound. This runs after
            // SetListData, so it also overrides the store-and-forward text set there.
            if (AppStart.ChargeResult.IsTestCard)
                lblApproved.Text = _activity.Resources.GetString(Resource.String.TestCardApproved);
            else if (AppStart.ChargeInfo.StoreForward)
                AppStart.PlayAlertSound(Resource.Raw.PleaseOKSF);
            else
                AppStart.PlayAlertSound(Resource.Raw.PleaseOK2);

            // The adapter is created after SetListData. The lambda reads the ListItems field each
            // time it is called, so it returns the list built there.
            myGenericAdapter = new GenericAdapter<ListItem>(_activity, Resource.Layout.ChargeListItem, () => ListItems, true);
            lvDetails.Adapter = myGenericAdapter;

            // Calling Show again on the same instance adds a second Elapsed handler to the same
            // timer.
            MyTimer.Elapsed += MyTimer_Elapsed;
            MyTimer.Start();
        }

        private void OnSMS(object c, EventArgs e)
        {
            btnSMS.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting); // vibrate
            // For a test card, the demonstration message appears only when the driver's cell
            // differs from that literal; otherwise the SMS receipt step proceeds.
            if (AppStart.ChargeResult.IsTestCard && AppStart.MyDriverInfo.Cell != "0000000000")
            {
                new MessageForm(_activity.Resources.GetString(Resource.String.DemonstrationMessage),
                    _activity.Resources.GetString(Resource.String.SMSDemoInstruction), false, true).Show(false);
                return;
            }
            AppInfo.CurrentStep = AppStep.ReceiptToSMS;
            AppStart.DisplayStep();
        }

        private void OnEmail(object c, EventArgs e)
        {
            btnEmail.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting); // vibrate
            // Unlike SMS, every test card gets the demonstration message here, with no cell check.
            if (AppStart.ChargeResult.IsTestCard)
            {
                new MessageForm(_activity.Resources.GetString(Resource.String.DemonstrationMessage),
                    _activity.Resources.GetString(Resource.String.EmailDemoInstruction), false, true).Show(false);
                return;
            }
            AppInfo.CurrentStep = AppStep.ReceiptToEMail;
            AppStart.DisplayStep();
        }

        private void OnSelection(object c, EventArgs e)
        {
            // The haptic tap always comes from btnNoThanks, even when btnOK raised the click.
            btnNoThanks.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting); // vibrate
            AppStart.ProcessStep(true);
        }

        void MyTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Both branches disable the timer, so one Start leads to a single navigation at
                // most.
                AppStart.MyApplication.RunOnUiThread(() =>
                {
                    // If the user has already moved to another step, the timer just stops and the
                    // step is left alone.
                    if (AppInfo.CurrentStep == AppStep.ChargeApproved)
                    {
                        MyTimer.Enabled = false;
                        AppInfo.CurrentStep = AppStep.NoRide;
                        AppStart.DisplayStep();
                    }
                    else
                    {
                        MyTimer.Enabled = false;
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        private void SetListData()
        {
            // A new list is built on each call, so earlier rows are not kept.
            ListItems = new List<ChargeApproved.ListItem>();

            ChargeInfo chi = AppStart.ChargeInfo;
            MobileTransWebAPI.Models.ChargeResult chr = AppStart.ChargeResult;

            if (chi.StoreForward)
            {
                // The current charge is appended and the list is written back through the
                // property, so each call stores the charge one more time.
                List<GallaBex.Utils.ChargeInfo> sfList = AppStart.MyApplication.MyStoreForwards;
                sfList.Add(chi);
                AppStart.MyApplication.MyStoreForwards = sfList;

                tblReceipt.Visibility = ViewStates.Gone;
                btnOK.Visibility = ViewStates.Visible;
                lblReceipt.Text = _activity.Resources.GetString(Resource.String.ChargeApprovedPrintMessage);
                lblApproved.Text = _activity.Resources.GetString(Resource.String.TransactionApproved);
                lblApproved.SetTextSize(Android.Util.ComplexUnitType.Sp, 50);
                lblApprovedSF.Visibility = ViewStates.Visible;
            }

            // The voucher row appears only when VoucherNo is non-empty. For a store-forward
            // result, the row shows MSLabel followed by the last hyphen-separated part of
            // ReferenceNo, e.g. "A-B-123" gives MSLabel + "123".
            if (!StringUtils.IsNullOrEmpty(chr.VoucherNo))
            {
                ListItems.Add(new ChargeApproved.ListItem()
                {
                    Selectable = false,
                    Title = _activity.Resources.GetString(Resource.String.VoucherLabel),
                    ValueString = chr.StoreForward ? _activity.Resources.GetString(Resource.String.MSLabel) + chi.ReferenceNo.Split('-').Last() : chr.VoucherNo,
                    Type = ConfirmBaseType.VoucherNo
                });
            }

            // The total is Fare + Tolls + TPFee + Tip, e.g. 20.00 + 2.50 + 1.00 + 3.00 = 26.50.
            // ValueString is left null, so FillView formats Value with "N2".
            ChargeApproved.ListItem totalItem = new ChargeApproved.ListItem();
            totalItem.Selectable = false;
            totalItem.Title = _activity.Resources.GetString(Resource.String.Receipt);
            totalItem.Value = chr.Fare + chr.Tolls + chr.TPFee + chr.Tip;
            totalItem.Type = ConfirmBaseType.Total;
            ListItems.Add(totalItem);
        }

        private List<ChargeApproved.ListItem> GetList()
        {
            return ListItems;
        }

        /// <summary>
        /// ListItem is a row model that the adapter renders via FillView. ValueString takes
        /// precedence over Value, and Selectable and LargerFont control the check image and the
        /// font size.
        /// </summary>
        public class ListItem : IViewFillable
        {
            public string Title { get; set; }
            public decimal Value { get; set; }
            public string ValueString { get; set; }
            public bool Selectable { get; set; }
            public bool LargerFont { get; set; }
            public ConfirmBaseType Type { get; set; }

            public void FillView(View v)
            {
                TextView t1 = v.FindViewById<TextView>(Resource.Id.txtName);
                t1.Text = this.Title;
                TextView t2 = v.FindViewById<TextView>(Resource.Id.txtScoreValue);
                // Value is used only when ValueString is null or empty. Passengers are formatted
                // "N0" (3 gives "3"), and other types "N2" with culture group separators (1234.5
                // gives "1,234.50" in en-US).
                if (StringUtils.IsNullOrEmpty(this.ValueString))
                    t2.Text = this.Value.ToString(this.Type == ConfirmBaseType.Passengers ? "N0" : "N2");
                else
                    t2.Text = this.ValueString;
                ImageView i = v.FindViewById<ImageView>(Resource.Id.imgCheck);
                // Resetting to 40 before the LargerFont check means a view filled earlier at 44
                // returns to 40 for an ordinary row.
                t1.SetTextSize(Android.Util.ComplexUnitType.Sp, 40);
                t2.SetTextSize(Android.Util.ComplexUnitType.Sp, 40);
                if (this.LargerFont)
                {
                    t1.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                    t2.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                }
                // Both branches set the visibility, so the check image never keeps the state from
                // a previous fill of the same view.
                if (!this.Selectable)
                {
                    i.Visibility = ViewStates.Gone;
                }
                else
                {
                    i.Visibility = ViewStates.Visible;
                }
            }
        }
    }
}
