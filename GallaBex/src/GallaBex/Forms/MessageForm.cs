/*
 * Displays a titled message screen on the app's shared activity. The message body is rendered as
 * HTML in a WebView, and the screen shows either an OK button or a Cancel/Yes pair, depending on
 * the constructor's flag. Show first inflates the layout through OnCreate, then fills the views
 * and attaches handlers; OnCreate must run first because every view field is null until it does.
 * Button handlers hand control back to AppStart, and a shared _clicked flag makes the first press
 * the one that advances the step.
 */
using System;
using System.Text;

using Android.OS;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.Webkit;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Linq;
using GallaBex.Enums;
using Android.Content;
using Android.Content.PM;
using System.Runtime.CompilerServices;



namespace GallaBex.Forms
{
	public class MessageForm
    {
        private string _title = "Please provide message content.";

		private string _message = "";
		private bool _showCancel = false;
		private bool _showOk = false;

        private bool _showYes = false;
		/// <summary>
		/// Shared by all button handlers of this instance. Once set, it stops Cancel and Yes from
		/// acting again, and the OK handler uses it with _okClickCtr to step through repeated
		/// presses.
		/// </summary>
		private bool _clicked = false;
        private int _okClickCtr = 0;
		/// <summary>
		/// Used both as the WebView's default font size and as the px size written into the
		/// wrapping div when the message has no &lt;html&gt; tag.
		/// </summary>
		public int FontSize = 20;


		/// <summary>
		/// Read when the form is constructed, so the form draws into whichever activity
		/// AppStart.MyApplication held at that moment.
		/// </summary>
		private Activity _CurrentActivity = AppStart.MyApplication;
		protected ImageView imgLogo;
		protected TextView tvTitle;
		protected View viewLine;
		protected TextView tvMsgError;
		protected WebView webview1;
		protected ImageView btnOk;
		protected ImageView btnCancel;
		protected ImageView btnYes;
		protected TextView lblAppInfo;
		
		public MessageForm(string pTitle, string pMessage, bool pShowCancel = false, bool pShowOk = false)
		{
			_title = pTitle;
			_message = pMessage;
			_showCancel = pShowCancel;
			_showOk = pShowOk;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void Show()
		{
			// Shows without step processing, so Cancel and OK call DisplayStep instead of
			// ProcessStep.
			Show(false);
		}



		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void Show(bool pProcessStep)
		{
			try
			{
				// Must come first: it sets the content view and looks up every view used below.
				OnCreate();

				//prevent the screen from sleeping
				_CurrentActivity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);

				lblAppInfo.Text = AppStart.VersionLabel;

				//display message
				tvTitle.Text = _title;

				webview1.SetBackgroundColor(Color.Transparent);
				webview1.Settings.DefaultFontSize = this.FontSize;

				// A null message becomes empty so the Contains checks below do not throw.
				if (this._message == null)
				{
					this._message = "";
				}

				// Plain text gets wrapped. For example, with FontSize 20, "A\r\nB" becomes
				// <html><body><div style="font-size:20px">A<br />B</div></body></html> followed by
				// a line break.
				if (this._message.Contains(@"<html>") == false)
				{
					var mySB = new StringBuilder(string.Format("<html><body>", this.FontSize));

					mySB.AppendFormat("<div style=\"font-size:{0}px\">", this.FontSize);

					mySB.AppendFormat("{0}</div>", this._message.Replace("\r\n", "<br />"));

					mySB.AppendLine("</body></html>");

					this._message = mySB.ToString();
				}

				if (this._message.ToLower().Contains(@"<html>") == false)
				{
					this._message = "<html><body>" + this._message;
				}

                webview1.LoadDataWithBaseURL(null, this._message, "text/html", Android.Util.Xml.Encoding.Utf8.ToString(), null);
                webview1.ScrollbarFadingEnabled = false;

				//window click event.
				if (_showCancel)
				{
                    // With pProcessStep, Cancel calls ProcessStep(false); otherwise it only
                    // redisplays the current step.
                    btnCancel.Click += delegate(object sender, EventArgs e)
					{
						if (_clicked)
							return;

						this._clicked = true;

						((View)sender).PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);

						if (pProcessStep)
							AppStart.ProcessStep(false);
						else
							AppStart.DisplayStep();
					};

					// btnYes is only looked up in the Cancel layout, so it is wired only here; its
					// handler always calls ProcessStep(true).
					btnYes.Click += btnYes_Click;
				}
				else
                    btnOk.Click += delegate(object sender, EventArgs e)
					{
						btnOk.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);

						// The counter counts every press. Press 1 sets _clicked and advances.
						// Press 2 calls DisplayStep. Press 3 and later call EndApp.
						_okClickCtr = _okClickCtr + 1;

						if (!_clicked)
						{
							this._clicked = true;
							if (pProcessStep)
								AppStart.ProcessStep(true);
							else
								AppStart.DisplayStep();
						}
						else if (_okClickCtr == 2)
						{
							AppStart.DisplayStep();
						}
						else if (_okClickCtr > 2)
						{
							AppStart.EndApp();
						}
					};
			}
			catch (Exception exp){
				// Any failure while building the screen is only logged. Control then falls through
				// so HidePleaseWait still runs.
				AppStart.LogIt(exp.Message);
			}

			AppStart.HidePleaseWait();
		}

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
		void btnYes_Click(object c, EventArgs e)
		{
			if (_clicked)
				return;

			this._clicked = true;

			((View)c).PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);

			AppStart.ProcessStep(true);
		}

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
		private void OnCreate()
		{
			//are they overriding the layout..
			if (_showCancel)
			{
                // The Cancel flag picks the layout, and only that layout's buttons are looked up;
                // the other button fields stay unassigned.
                _CurrentActivity.SetContentView(Resource.Layout.MessageFormWithHtmlSupport);
                btnCancel = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgCancelButton);
                btnYes = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgYesButton);
			}
			else
			{
                _CurrentActivity.SetContentView(Resource.Layout.MessageFormWithButtons);
                btnOk = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgOkButton);
			}

			imgLogo = _CurrentActivity.FindViewById<ImageView>(Resource.Id.imgLogoWhite);
			tvTitle = _CurrentActivity.FindViewById<TextView>(Resource.Id.tvTitle);
			viewLine = _CurrentActivity.FindViewById<View>(Resource.Id.viewLine);
			tvMsgError = _CurrentActivity.FindViewById<TextView>(Resource.Id.tvMsgError);
           
			webview1 = _CurrentActivity.FindViewById<WebView>(Resource.Id.webview2);
			lblAppInfo = _CurrentActivity.FindViewById<TextView>(Resource.Id.lblAppInfo);
		}

	}
}
