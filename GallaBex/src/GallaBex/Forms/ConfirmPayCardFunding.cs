/*
 * Builds and shows a confirmation screen for funding a pay card. It loads the ConfirmReceipt
 * layout into the application activity, looks up its controls, and fills a list view with rows for
 * the voucher count, the payout subtotal, any same-day card fee and the net amount. Show must run
 * first, because it assigns every control field the click handlers use. Taps hand control back to
 * AppStart.ProcessStep, with true to go on with funding and false to go back.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using LanvoDex;
using Android.Graphics;
using Android.Views;
using Android.Content;
using LanvoDex.Banking;
using GallaBex.Enums;

namespace GallaBex.Forms
{
	public class ConfirmPayCardFunding
    {
        List<ListItem> listItems;
        /// <summary>
        /// Static, so one adapter is shared by all instances, and each Show replaces it.
        /// </summary>
        public static GenericAdapter<ListItem> myGenericAdapter;
        /// <summary>
        /// Set on the first handled fund tap and never cleared here, so ProcessStep(true) runs at
        /// most once per instance.
        /// </summary>
        bool IsPrimaryFunding = false;
        object locker = new object();
        Android.App.Activity context;

        protected RelativeLayout relativeLayout1 = null;
        protected ImageView imgHeaderBar = null;
        protected Button btnBack = null;
        protected ImageView imgLogo = null;
        protected ListView lvDetails = null;

        protected Button btnFundPayCard = null;
        protected TextView lblVersion = null;

        /// <summary>
        /// One row of the confirmation list; FillView copies its fields into an inflated
        /// ConfirmListItem view.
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
                //select the sub-view for this item's title and fill it.
                TextView txtTitle = v.FindViewById<TextView>(Resource.Id.text);
                txtTitle.Text = Title;

                //select the sub-view for this item's image and fill it.
                TextView txtValue = v.FindViewById<TextView>(Resource.Id.value);
                ImageView imgSelected = v.FindViewById<ImageView>(Resource.Id.imgSelect);

                // A non-empty ValueString wins. Otherwise Value is formatted as a whole number
                // with separators for Passengers (1234 gives "1,234") and as two-decimal currency
                // for every other type, both following the current culture.
                if (!string.IsNullOrEmpty(ValueString))
                    txtValue.Text = ValueString;
                else
                    txtValue.Text = Value.ToString(Type == ConfirmBaseType.Passengers ? "N0" : "C2");

                // No row built in FillListItems sets LargerFont, so these rows get the 40 sp size.
                if (LargerFont)
                {
                    txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                    txtValue.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                }
                else
                {
                    txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 40);
                    txtValue.SetTextSize(Android.Util.ComplexUnitType.Sp, 40);
                }

                // Gone, unlike Invisible, also frees the image's space in the row.
                if (Selectable)
                    imgSelected.Visibility = ViewStates.Visible;
                else
                    imgSelected.Visibility = ViewStates.Gone;
            }
        }

        public ConfirmPayCardFunding()
        {
            // Uses the application's activity held by AppStart; every view lookup and the adapter
            // depend on it.
            context = AppStart.MyApplication;
        }

        public void Show()
        {
            //fill the screen controls
            FillScreenControls();
            lblVersion.Text = AppStart.VersionLabel;

            //fill our object list.
            FillListItems();

            //fill our adapter.
            myGenericAdapter = new GenericAdapter<ListItem>(this.context, Resource.Layout.ConfirmListItem, () => listItems, true);
            lvDetails.Adapter = myGenericAdapter;

            btnBack.SetBackgroundResource(Resource.Drawable.ArrowYellow4x);
            btnFundPayCard.SetBackgroundResource(Resource.Drawable.ButtonGreen4x);

            //bind events
            btnBack.Click += btnBack_Click;
            btnFundPayCard.Click += btnFundPayCard_Click;
        }

        void btnFundPayCard_Click(object c, EventArgs e)
        {
            // The button is disabled before taking the lock; the lock and the flag still let only
            // one queued click call ProcessStep(true).
            btnFundPayCard.Enabled = false;
            lock (locker)
            {
                btnFundPayCard.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
                if (!IsPrimaryFunding)
                {
                    IsPrimaryFunding = true;
                    AppStart.ProcessStep(true);
                }
            }
        }

        void btnBack_Click(object c, EventArgs e)
        {
            btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            // Unlike the fund button, back has no guard, so every tap calls ProcessStep(false).
            AppStart.ProcessStep(false);
        }

        void FillScreenControls()
        {
            // The layout must be set before the FindViewById calls, or they find no views.
            context.SetContentView(Resource.Layout.ConfirmReceipt);

            relativeLayout1 = context.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgHeaderBar = context.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            btnBack = context.FindViewById<Button>(Resource.Id.btnBack);
            imgLogo = context.FindViewById<ImageView>(Resource.Id.imgLogo);
            lvDetails = context.FindViewById<ListView>(Resource.Id.lvDetails);
            // The fund button is the btnPayNow view of the receipt layout.
            btnFundPayCard = context.FindViewById<Button>(Resource.Id.btnPayNow);
            lblVersion = context.FindViewById<TextView>(Resource.Id.lblVersion);
        }

        void FillListItems()
        {
            listItems = new List<ListItem>();

            // The fee is charged per voucher only when funding is not delayed. For example, 5
            // vouchers at a fee of 1.50 give 7.50, and a payout of 100 then funds 92.50. With
            // delayed funding the fee is 0 and the total equals the payout.
            decimal totalFee = 0;
            if (!FundPayCard.MyFundingInfo.DelayedFunding)
                totalFee = FundPayCard.MyFundingInfo.VouchersAvailableForPayment * AppStart.MyDriverInfo.SelfRedemptionFee;
            var totalPayment = FundPayCard.MyFundingInfo.TotalVoucherPayout - totalFee;

            listItems.Add(new ListItem()
            {
                Selectable = false,
                Title = "Number of Vouchers",
                ValueString = FundPayCard.MyFundingInfo.VouchersAvailableForPayment.ToString("N0"),
                Type = GallaBex.Enums.ConfirmBaseType.VoucherNo
            });

            listItems.Add(new ListItem()
            {
                Selectable = false,
                Title = "Voucher Funding Subtotal",
                Value = FundPayCard.MyFundingInfo.TotalVoucherPayout,
                Type = GallaBex.Enums.ConfirmBaseType.Fare
            });

            // The fee row is left out when funding is delayed or the fee works out to zero.
            if (totalFee != 0)
            {
                listItems.Add(new ListItem()
                {
                    Selectable = false,
                    Title = "Card Fee - same day",
                    Value = totalFee,
                    Type = GallaBex.Enums.ConfirmBaseType.Fare
                });
            }

            // The net total is always the last row.
            listItems.Add(new ListItem()
            {
                Selectable = false,
                Title = "Total funded to card",
                Value = totalPayment,
                Type = GallaBex.Enums.ConfirmBaseType.Total
            });
        }
	}
}
