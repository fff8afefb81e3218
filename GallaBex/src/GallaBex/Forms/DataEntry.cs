/*
 * Shows a one-field entry screen with a prompt, a hint and a keyboard type supplied by the caller,
 * and passes the result on through the static Value field. The constructor seeds Value, and Show
 * loads the layout, fills the controls, opens the soft keyboard and wires OK and Cancel. OK stores
 * the edited text in Value and moves forward with AppStart.ProcessStep(true), after an
 * alphanumeric check for two keyboard types. Cancel leaves Value as it was and calls
 * ProcessStep(false).
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Text;
using LanvoDex;

namespace GallaBex.Forms
{
    public class DataEntry
    {
        #region " Class Variables "

        string myMessage;
        string myHint;
        InputTypes myKeyboardType;

        /// <summary>
        /// Static, so the latest DataEntry sets it and other code can read the entered text after
        /// ProcessStep(true); a null starting value becomes an empty string.
        /// </summary>
        public static string Value = "";

        protected RelativeLayout relLayout;
        protected ImageView imgLogo;
        protected TextView lblMessage;
        protected EditText txtValue;
        protected ImageView btnCancel;
        protected ImageView btnOk;
        
        private Activity myActivity;
        #endregion

        #region " Initialization "

        public DataEntry(string pMessage, string pHint, string pValue, InputTypes pKeyboardType)
        {
            myMessage = pMessage;
            myHint = pHint;
            Value = pValue ?? "";
            myKeyboardType = pKeyboardType;
        }

        public void Show()
        {
            LoadLayout();
            DisplayCurrent();
            ActivateKeyboard();
            AddClickEvents();
        }

        #endregion

        #region " Class Events "
        /// <summary>
        /// Go to the next step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnOk_Click(object sender, EventArgs e)
        {
            //button clicked feedback
            btnOk.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

            bool ValueVerified = false;

            // InputTypes is compared by exact equality, so the alphanumeric check runs only when
            // the keyboard type is exactly one of these two values; any other type is accepted as
            // typed.
            if (myKeyboardType == InputTypes.TextFlagCapCharacters || myKeyboardType == InputTypes.TextVariationPersonName)
                ValueVerified = StringUtils.IsAlphaNumeric(txtValue.Text);
            else
                ValueVerified = true;

            if (ValueVerified)
            {
                //Hide the Keyboard
                AppStart.HideKeyboard(txtValue);

                // Value is overwritten only after the check passes and before ProcessStep, so the
                // next step sees the new text.
                Value = txtValue.Text;
                
                //Goto the next step
                AppStart.ProcessStep(true);
            }
            else
            {
                // On failure the prompt becomes the message title, Value keeps its old content and
                // the screen stays open for another try.
                MessageForm myMF = new MessageForm(lblMessage.Text, "Please enter a valid entry");
                myMF.Show();
            }
        }

        /// <summary>
        /// Back up a step
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnCancel_Click(object sender, EventArgs e)
        {
            //button clicked feedback
            btnCancel.PerformHapticFeedback(FeedbackConstants.VirtualKey, FeedbackFlags.IgnoreGlobalSetting);

            //Hide the Keyboard
            AppStart.HideKeyboard(txtValue);

            //Go back a step
            AppStart.ProcessStep(false);
        }
        #endregion

        #region " Class Procedures "
        void DisplayCurrent()
        {
            //Fill the controls
            txtValue.Text = Value;
            lblMessage.Text = myMessage;
            txtValue.Hint = myHint;
            // The same keyboard type later decides in btnOk_Click whether the text is checked.
            txtValue.InputType = myKeyboardType;
        }

        void ActivateKeyboard()
        {
            // Runs after DisplayCurrent, so the keyboard opens on a field that already has its
            // text and input type.
            AppStart.ShowKeyboard(txtValue);
        }

        void LoadLayout()
        {
            // The layout is loaded into the shared application activity and replaces whatever
            // screen it showed before.
            myActivity = AppStart.MyApplication;

            //Load the layout
            myActivity.SetContentView(Resource.Layout.activity_dataentry);

            //Update the controls
            relLayout = myActivity.FindViewById<RelativeLayout>(Resource.Id.relLayout);
            imgLogo = myActivity.FindViewById<ImageView>(Resource.Id.imgLogo);
            lblMessage = myActivity.FindViewById<TextView>(Resource.Id.lblMessage);
            txtValue = myActivity.FindViewById<EditText>(Resource.Id.txtValue);
            btnCancel = myActivity.FindViewById<ImageView>(Resource.Id.btnCancel);
            btnOk = myActivity.FindViewById<ImageView>(Resource.Id.btnOk);
        }

        void AddClickEvents()
        {
            #region " OK "

            //Hook the buttons
            btnOk.Click += new EventHandler(btnOk_Click);

            #endregion

            #region " Cancel "

            //Hook the buttons
            btnCancel.Click += new EventHandler(btnCancel_Click);

            #endregion

        }
        #endregion
    }
}
