/*
 * Builds a screen that shows the current driver as a QR code, and goes back a step when the back
 * image is tapped. Show loads the layout and finds its views. It then copies the driver IDs, cell
 * number and app name into a DriverInfo, serializes that to JSON, encrypts it, wraps it in angle
 * brackets and draws a 200x200 bitmap into imgBarcode.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using Newtonsoft.Json;
using Android.Content.PM;
using RestSharp;
using LanvoDex;
using LanvoDex.Banking;
using Java.IO;
using ZXing.Mobile;

namespace GallaBex.Forms
{
	public class Barcode
	{
		protected RelativeLayout relativeLayout1;
		protected ImageView imgLogo;
		protected TextView lblMessage;
		protected TextView tvMessage;
		protected ImageView imgBarcode;
		protected TextView tvMessage2;
		protected ImageView btnBack;

		/// <summary>
		/// This is read when the Barcode is constructed, so AppStart.MyApplication must already be
		/// set by then.
		/// </summary>
		Activity context = AppStart.MyApplication;

		public void Show()
		{
			context.SetContentView(Resource.Layout.Barcode);
			relativeLayout1 = context.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
			imgLogo = context.FindViewById<ImageView>(Resource.Id.imgLogo);
			tvMessage = context.FindViewById<TextView>(Resource.Id.tvMessage);
			lblMessage = context.FindViewById<TextView>(Resource.Id.lblMessage);
			imgBarcode = context.FindViewById<ImageView>(Resource.Id.imgBarcode);
			tvMessage2 = context.FindViewById<TextView>(Resource.Id.tvMessage2);
			btnBack = context.FindViewById<ImageView>(Resource.Id.btnBack);

			var writer = new BarcodeWriter();
			writer.Format = ZXing.BarcodeFormat.QR_CODE;
			writer.Options = new ZXing.Common.EncodingOptions
			{
				Width = 200,
				Height = 200,
				Margin = 10,
			};
			DriverInfo info = new DriverInfo
			{
                AffiliateDriverID = AppStart.MyDriverInfo.AffiliateDriverID,
                AffiliateID = AppStart.MyDriverInfo.AffiliateID,
                Cell = AppStart.MyDriverInfo.Cell,
				AppName = AppStart.AppName
			};

			writer.Renderer = new ZXing.Mobile.BitmapRenderer();
			// For example, encrypted text X becomes the payload <X>, so the brackets mark where
			// the ciphertext starts and ends.
			Android.Graphics.Bitmap bm = writer.Write(String.Format("<{0}>", StringUtils.Encrypt(JsonConvert.SerializeObject(info))));
			imgBarcode.SetImageBitmap(bm);
			btnBack.Click += BtnBack_Click;
		}

		/// <summary>
		/// Only these four properties go into the QR payload, and the JSON keys take these property
		/// names.
		/// </summary>
		public class DriverInfo
		{
			public long AffiliateDriverID { get; set; }
			public long AffiliateID { get; set; }
			public string Cell { get; set; }
			public string AppName { get; set; }
		}

		private void BtnBack_Click(object o, EventArgs e)
		{
            btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            // This moves the app flow back one step, and DisplayStep then draws the screen for
            // that step.
            AppInfo.ReturnToPreviousStep();
            AppStart.DisplayStep();
		}
	}
}
