/*
 * Shows the idle screen with driver and version labels, where each control leads to a different
 * step. The flat-rate button goes to FlatRate, the image goes to Fare, and a long press on the
 * logo goes to Configuration. Each handler sets AppInfo.CurrentStep and then calls
 * AppStart.DisplayStep.
 */
using System;
using System.Timers;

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
    public class NoRide
    {

        Activity _CurrentActivity = AppStart.MyApplication;

        protected RelativeLayout relativeLayout1;
        protected ImageView imgLogo;
        protected Button btnFlatRate;
        protected ImageView imageView1;
        protected TextView lblDriver;
        protected TextView lblVersion;


        public void Show()
        {

            // OnStartup must run first because the view fields are only assigned after the layout
            // is set.
            OnStartup();

            btnFlatRate.SetBackgroundResource(Resource.Drawable.NoPushedTerm01);

            lblDriver.Text = AppStart.DriverLabel;
            lblVersion.Text = AppStart.VersionLabel;


            // Only a long press on the logo opens Configuration; this form attaches no tap handler
            // to it.
            imgLogo.LongClick += Logo_LongClick;
            btnFlatRate.Click += btnFlatRate_Click;
            imageView1.Click += imageView1_Click;
        }


        void imageView1_Click(object c, EventArgs e)
        {
            //let them take a payment at the end of the trip.
            AppInfo.CurrentStep = AppStep.Fare;
            AppStart.DisplayStep();
        }

        void btnFlatRate_Click(object c, EventArgs e)
        {
			AppInfo.CurrentStep = AppStep.FlatRate;
            AppStart.DisplayStep();
        }


        void Logo_LongClick(object c, View.LongClickEventArgs e)
        {

			AppInfo.CurrentStep = AppStep.Configuration;
            AppStart.DisplayStep();
        }

        private void OnStartup()
        {
            // Replaces the activity's whole content with the NoRide layout; the lookups below
            // search that layout.
            _CurrentActivity.SetContentView(Resource.Layout.NoRide);

            //get the layout to use.. this is like a tabpage control of a regular form.

            relativeLayout1 = _CurrentActivity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgLogo = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgLogoWhite);
            btnFlatRate = _CurrentActivity.FindViewById<Button>(Resource.Id.buttonFlatRate);
            
            imageView1 = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imageView1);
            lblDriver = _CurrentActivity.FindViewById<TextView>(Resource.Id.lblDriver);
            lblVersion = _CurrentActivity.FindViewById<TextView>(Resource.Id.lblVersion);
        }

       

    }
}
