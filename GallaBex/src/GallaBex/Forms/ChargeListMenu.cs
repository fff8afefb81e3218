/*
 * Shows the charge list menu on the shared activity. Its two buttons request this month's or last
 * month's transactions behind a wait dialog, and Back hands control to ProcessStep with false.
 */
using System;
using Android.App;
using Android.Widget;
using GallaBex.Utils;

namespace GallaBex.Forms
{
    /// <summary>
    /// The driver's charges: this month's or last month's transactions page.
    /// </summary>
    public class ChargeListMenu
    {
        /// <summary>
        /// Read when the menu is created, so AppStart.MyApplication must already be set.
        /// </summary>
        Activity _activity = AppStart.MyApplication;

        public void Show()
        {
            _activity.SetContentView(Resource.Layout.ChargeListMenu);
            _activity.FindViewById<TextView>(Resource.Id.lblVersion).Text = AppStart.VersionLabel;
            _activity.FindViewById<Button>(Resource.Id.btnThisMonth).Click += (sender, e) => ShowTransactions(true);
            _activity.FindViewById<Button>(Resource.Id.btnLastMonth).Click += (sender, e) => ShowTransactions(false);
            _activity.FindViewById<Button>(Resource.Id.btnBack).Click += (sender, e) => AppStart.ProcessStep(false);
        }

        void ShowTransactions(bool pCurrentMonth)
        {
            AppStart.ShowPleaseWait();
            new TransListRequest { CurrentMonth = pCurrentMonth }.SendRequest();
        }
    }
}
