/*
 * Shows the signature screen for the current charge, listing base, gratuity, fee and total from
 * AppStart.ChargeInfo, and turns what is drawn in the SignatureView into a Base64 image stored on
 * that charge. Show must run first: it loads the layout, looks up the controls and attaches the
 * button handlers. Next either warns that nothing is signed, or sets sigCaptured, shows the wait
 * display and runs captureSignature on the UI thread. captureSignature stores the image and calls
 * AppStart.ProcessStep(true). Once sigCaptured is set, both buttons stop responding.
 */
using System;
using System.Text;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using LanvoDex;
using GallaBex.Controls;
using GallaBex.Utils;
using GallaBex.Enums;

namespace GallaBex.Forms
{
    public class Signature
    {
        Activity m_activity = AppStart.MyApplication;
        /// <summary>
        /// Set once a signature is accepted, and nothing in this class clears it, so it blocks
        /// repeated Next taps and any Back tap for the rest of this screen's life.
        /// </summary>
        bool sigCaptured;

		protected ImageView imgHeaderBar;
		protected Button btnBack;
		protected ImageView imgLogo;
		protected Button btnNext;
		protected RelativeLayout rlSignature;
		protected TextView txtBorder;
		protected SignatureView sigView;
		protected ImageView imgSignOk;
        protected TextView txtTotal;


        public void Show()
        {
			loadComponents();

            ChargeInfo c = AppStart.ChargeInfo;
            // Fills the resource format string's four placeholders in order: base, gratuity, fee
            // and total, each as currency in the current culture.
            txtTotal.Text = string.Format(AppStart.MyApplication.GetString(Resource.String.TotalSignature), c.TotalBase.ToString("C"), c.Gratuity.ToString("C"), c.TPFee.ToString("C"), c.TotalCharge.ToString("C"));

            AppStart.MyApplication.RemoveDisplayDialog();

            btnNext.Click += btnNext_Click;    
            btnBack.Click += btnBack_Click;
        }

        void btnNext_Click(object sender, EventArgs e)
        {
            if (!sigCaptured)
            {
                btnNext.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);

                if (sigView.Signed)
                {
                    sigCaptured = true;
                    AppStart.ShowPleaseWait();

                    // The worker thread only posts captureSignature back to the UI thread, so the
                    // capture runs after this click handler returns rather than inside it.
                    new System.Threading.Thread(new System.Threading.ThreadStart(delegate
                    {
                        m_activity.RunOnUiThread(delegate
                        {
                            captureSignature();
                        });
                    })).Start();
                }
                else
                {
                    // no signature
                    AlertDialog message;

                    message = new AlertDialog.Builder(m_activity).Create();
                    message.SetIcon(Android.Resource.Drawable.IcDialogAlert);
                    message.SetTitle(m_activity.GetString(Resource.String.WaitAttention));
                    message.SetMessage(m_activity.GetString(Resource.String.WaitSign));
                    message.SetButton((int)DialogButtonType.Positive, m_activity.GetString(Resource.String.Ok), delegate
                    {
                    });

                    message.Show();
                }
            }
        }

        void captureSignature()
        {
            Bitmap sig;

            sig = sigView.getBitmap();

            // If resizing throws, the error is only logged and the unresized bitmap goes on to
            // rotation and encoding.
            try
            {
                sig = BitMapUtils.ResizeBitmap(sig, 320, 240);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            Matrix matrix = new Matrix();
            matrix.PostRotate(90); 
            // Rotates 90 degrees clockwise with filtering, so a 320 by 240 bitmap comes out 240
            // wide and 320 high.
            Bitmap rotated = Bitmap.CreateBitmap(sig, 0, 0, sig.Width, sig.Height, matrix, true);


            AppStart.ChargeInfo.Signature = BitMapUtils.ToBase64String(rotated);
            AppStart.ProcessStep(true);
        }

        void btnBack_Click(object sender, EventArgs e)
        {
            if (!sigCaptured)
            {
                btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
                // Steps back in AppInfo first so that DisplayStep then shows the earlier step.
                AppInfo.ReturnToPreviousStep();
                AppStart.DisplayStep();
            }
        }

        private void loadComponents()
        {
            loadPortrait();
        }

        private void loadPortrait()
        {
			m_activity.SetContentView(Resource.Layout.layout_signature);
			loadControlsPortrait();
        }

        private void loadControlsPortrait()
        {
			imgHeaderBar = m_activity.FindViewById<ImageView>(Resource.Id.imgMasterHeaderBar);
			btnBack = m_activity.FindViewById<Button>(Resource.Id.btnMasterBack);
			imgLogo = m_activity.FindViewById<ImageView>(Resource.Id.imgMasterLogo);
			btnNext = m_activity.FindViewById<Button>(Resource.Id.btnMasterNext);

			rlSignature = m_activity.FindViewById<RelativeLayout>(Resource.Id.rlSignature);
			txtBorder = m_activity.FindViewById<TextView>(Resource.Id.txtSignBorder);
			sigView = m_activity.FindViewById<SignatureView>(Resource.Id.sigView);
			imgSignOk = m_activity.FindViewById<ImageView>(Resource.Id.ImgSuccess);
            txtTotal = m_activity.FindViewById<TextView>(Resource.Id.txtTotalSign);
		}
    }
}
