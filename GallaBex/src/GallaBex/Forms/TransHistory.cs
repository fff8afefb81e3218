/*
 * Shows a transaction list as HTML on the app's shared activity, with a back button that returns
 * to the charge list menu. The constructor swaps in the layout and finds the widgets, so Show must
 * come after it. Show fills the web view and hooks the button.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using GallaBex;
using GallaBex.Enums;
using GallaBex.Utils;
using Android.Webkit;
using Android.Graphics;

namespace GallaBex.Forms
{
    public class TransHistory
    {
        TransListResult lResult;
        Activity activity;
        protected RelativeLayout relativeLayout1;
        protected ImageView imgHeaderBar;
        protected Button btnBack;
        protected ImageView imgLogo;

        protected WebView webview1;


        public TransHistory(TransListResult pResult)
        {
            activity = AppStart.MyApplication;
            lResult = pResult;
            _SetVars();
        }

        public void Show()
        {
            //Hook our Back button
            btnBack.Click += BtnBack_Click;
            webview1.SetBackgroundColor(new Color(12763842));
            // Passes a null base URL and a null history URL. The HTML comes from the result object
            // passed to the constructor.
            webview1.LoadDataWithBaseURL(null, lResult.GetResultAsHTML(true), "text/html", "utf-8", null);
            // Reuses WebViewForm's client, so followed links load inside this view.
            WebViewForm.MyWebViewClient wv = new WebViewForm.MyWebViewClient();
            webview1.SetWebViewClient(wv);

            AppStart.HidePleaseWait();
        }

        private void _SetVars()
        {
            activity.SetContentView(Resource.Layout.SimpleTextHtlmLayout);
            relativeLayout1 = activity.FindViewById<RelativeLayout>(Resource.Id.rltLayoutSimpleHtml1);
            imgHeaderBar = activity.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            // The back button is the control with the btnSubmitForm id in this layout.
            btnBack = activity.FindViewById<Button>(Resource.Id.btnSubmitForm);
            imgLogo = activity.FindViewById<ImageView>(Resource.Id.imgTitleBarLogo);
            webview1 = activity.FindViewById<WebView>(Resource.Id.simpleWebView1);
        }

        private void BtnBack_Click(object c, EventArgs e)
        {
            //Simulate this for physical Android form back-button press:
            btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            //Now go back to menu:
            AppInfo.CurrentStep = AppStep.ChargeListMenu;

            // CurrentStep is assigned before this call, so it already holds ChargeListMenu here.
            AppStart.DisplayStep();
        }
    }
}
