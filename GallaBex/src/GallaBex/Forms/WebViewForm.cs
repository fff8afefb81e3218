/*
 * Loads a URL into a web view on the app's shared activity, under a title bar. The logo redisplays
 * the current step, and the back button hands control to AppStart.ProcessStep.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GallaBex;
using GallaBex.Enums;
using Android.Webkit;
using Android.Util;
using Android.Content;

namespace GallaBex.Forms
{
    public class WebViewForm
    {
        Activity activity;
        string pageURL;
        string pageTitle;
        AppStep formStep;

        /// <summary>
        /// Keeps link navigation inside the view: each followed link turns on JavaScript, resets
        /// the background and is loaded into the same view. Returning false also lets the WebView
        /// continue with that URL itself.
        /// </summary>
        public class MyWebViewClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                view.Settings.JavaScriptEnabled = true;
                view.SetBackgroundColor(new Android.Graphics.Color(12763842));
                view.LoadUrl(url);
                return false;
            }
        }

        private void btnBack_Click(object c, EventArgs e)
        {            
            AppStart.ProcessStep(false);            
        }

        public WebViewForm(string pURL)
        {
            activity = AppStart.MyApplication;
            pageURL = pURL;
        }

        public void Show()
        {
            // Defaults to keeping navigation inside the view.
            Show(false);
        }

        public void Show(bool pAllowBrowserToExitApp)
        {
            activity.SetContentView(Resource.Layout.WebViewWLABELForm);

            //Show branded label
            Android.Webkit.WebView webView;
            webView = activity.FindViewById<Android.Webkit.WebView>(Resource.Id.webViewTXT);

            webView.LoadUrl(pageURL);

            // Without a client, links follow the WebView default and may open in another app,
            // which is what the flag allows.
            if (!pAllowBrowserToExitApp)
            {
                MyWebViewClient wv = new MyWebViewClient();
                webView.SetWebViewClient(wv);
            }

            //Hook our Back button
            Button btnBack;
            ImageView img;
            btnBack = activity.FindViewById<Button>(Resource.Id.btnSubmitForm);
            img = activity.FindViewById<ImageView>(Resource.Id.imgTitleBarLogo);

            img.Click += delegate
            {
                AppStart.DisplayStep();
            };
            btnBack.Click += btnBack_Click;
        }
    }
}
