/*
 * Shows a receipt-sent confirmation that returns to the NoRide step either when OK is pressed or,
 * five seconds later, on its own through a timer. The timer callback checks that ReceiptSent is
 * still the current step, so a screen already left through OK is not redisplayed.
 */
using System;
using System.Timers;
using System.Runtime.CompilerServices;

using Android.Widget;
using Android.Views;
using Android.Locations;
using Android.App;
using Android.OS;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Content;


using Java.Lang;

using LanvoDex;


using GallaBex.Enums;


namespace GallaBex.Forms
{
    public class ReceiptSent
    {

        Activity _CurrentActivity = AppStart.MyApplication;
        /// <summary>
        /// Interval of 5000 ms. System.Timers.Timer raises Elapsed on a thread-pool thread, not on
        /// the UI thread.
        /// </summary>
        public Timer MyTimer = new Timer(5000);

        protected RelativeLayout relLayout;
        protected ImageView imgLogo;
        protected TextView lblSent;
        protected ImageView imgSent;
        protected ImageView btnOk;
        protected TextView lblThankYou;


        public void Show()
        {
            OnStartup();

            // The Elapsed handler is attached a few lines later; the five-second interval passes
            // before the first tick can arrive.
            MyTimer.Start();
            btnOk.Click += (sender, e) =>
            {
                (sender as View).PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
                AppInfo.CurrentStep = AppStep.NoRide;
                AppStart.DisplayStep();
            };
            MyTimer.Elapsed += MyTimer_Elapsed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void MyTimer_Elapsed(object c, ElapsedEventArgs e)
        {
            try
            {
                if (AppInfo.CurrentStep == AppStep.ReceiptSent)
                {
                    //close the screen.
                    AppInfo.CurrentStep = AppStep.NoRide;    
                    // Screen changes must run on the UI thread, so DisplayStep is posted through
                    // RunOnUiThread instead of being called directly.
                    AppStart.MyApplication.RunOnUiThread(AppStart.DisplayStep);
                }

                // Disabling the timer after its first tick makes it act once, whether or not the
                // step was changed.
                MyTimer.Enabled = false;
            }
            catch (System.Exception) { }
        }



        private void OnStartup()
        {
            // Replaces the activity's content with the ReceiptSent layout; the lookups below
            // search that layout.
            this._CurrentActivity.SetContentView(Resource.Layout.ReceiptSent);

            //get the layout to use.. this is like a tabpage control of a regular form.
            relLayout = _CurrentActivity.FindViewById<RelativeLayout>(Resource.Id.relYou);
            imgLogo = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgLogoWhite);
            lblSent = _CurrentActivity.FindViewById<TextView>(Resource.Id.lblSent);
            imgSent = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgSent);
            btnOk = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgOkButton);
            lblThankYou = _CurrentActivity.FindViewById<TextView>(Resource.Id.lblThankYou);
        }
    }
}
