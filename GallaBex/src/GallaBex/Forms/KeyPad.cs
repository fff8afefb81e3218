/*
 * Shows a full-screen numeric keypad on the application's shared activity and collects the typed
 * entry in the static Value field, which callers read directly or through GetValue. A constructor
 * sets the title and the starting Value, and Show must then be called to load the layout, find its
 * views and attach the click handlers. Each key press edits Value and calls UpdateValue, which
 * redraws the label according to the keypad type. The Next and Back buttons hand control back
 * through AppStart.ProcessStep, and Value stays in the static field for whatever step runs next.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using LanvoDex;
using System.Net.Http;
using Android;
using Android.Content.PM;
using Android.Text;
using GallaBex.Enums;

namespace GallaBex.Forms
{
    public class KeyPad
    {
        private string pCurrencySymbol = "";
        private string pFilter;
        /// <summary>
        /// Chooses both the start value in SetFilterValue and the display format in UpdateValue.
        /// </summary>
        private KeyPadType pType = KeyPadType.Number;
        /// <summary>
        /// Upper bound on the number of characters held in Value.
        /// </summary>
        private int pMaxLength = 0;
        private int pTextSize = 0;
        private bool pCurrency = false;
        private string pDefaultValue;

        /// <summary>
        /// Static, so one entry is shared by every KeyPad, and each constructor resets it through
        /// SetFilterValue.
        /// </summary>
        public static string Value = Globals_Core.NULL_STRING;

        public bool DisableTimer = false;
        public bool DisableCancel = false;
        public string SubTitle;

        private Activity pActivity;
        protected RelativeLayout relativeLayout1;
        protected ImageView imgHeaderBar;
        protected Button btnBack;
        protected ImageView imgLogo;
        protected Button btnNext;
        protected TextView lblValue;
        protected TableLayout tableLayout1;
        protected ImageButton btnKey1;
        protected ImageButton btnKey2;
        protected ImageButton btnKey3;
        protected ImageButton btnKey4;
        protected ImageButton btnKey5;
        protected ImageButton btnKey6;
        protected ImageButton btnKey7;
        protected ImageButton btnKey8;
        protected ImageButton btnKey9;
        protected ImageButton btnKeyBlank;
        protected ImageButton btnKey0;
        protected ImageButton btnKeyDelete;
        protected TextView lblVersion;

        /// <summary>
        /// Sets the start value from pDefaultValue. Decimal and Text keep it whole, while other
        /// types keep only the part before the first '.', so "12.50" becomes "12". An empty default
        /// gives "" for Decimal and Text and Globals_Core.NULL_STRING for the rest.
        /// </summary>
        private void SetFilterValue()
        {
            if (pType == KeyPadType.Decimal || pType == KeyPadType.Text)
            {
                Value = pDefaultValue;
                return;
            }

            Value = Globals_Core.NULL_STRING;

            if (!StringUtils.IsNullOrEmpty(pDefaultValue))
                Value = pDefaultValue.Split('.')[0];
        }

        /// <summary>
        /// Sets the title on the shared application activity rather than on a view of its own.
        /// SetFilterValue runs last because it reads pType and pDefaultValue, which must be
        /// assigned first.
        /// </summary>
        public KeyPad(string pTitle, KeyPadType pType, int pMaxLength, bool pCurrency, string pDefaultValue, string pSubTitle)
        {
            pActivity = AppStart.MyApplication;
            this.pType = pType;
            this.pMaxLength = pMaxLength;
            this.pCurrency = pCurrency;
            this.pDefaultValue = pDefaultValue;
            SubTitle = pSubTitle;
            pActivity.Title = pTitle;
            SetFilterValue();
        }

        /// <summary>
        /// Chains with an empty default value, so the keypad starts from the type's empty state.
        /// </summary>
        public KeyPad(string pTitle, KeyPadType pType, int pMaxLength, bool pCurrency, string pSubTitle)
            : this(pTitle, pType, pMaxLength, pCurrency, "", pSubTitle)
        {
        }

        public KeyPad(string pTitle, KeyPadType pType, int pMaxLength, string pSubTitle)
            : this(pTitle, pType, pMaxLength, false, "", pSubTitle)
        {
        }

        /// <summary>
        /// Must follow a constructor, since InitializeControls replaces the activity's content view
        /// and the buttons are null until it runs. UpdateValue runs before the handlers are
        /// attached so that the label shows the start value first.
        /// </summary>
        public void Show(bool pHideBackBtn = false)
        {
            InitializeControls();

            btnBack.SetBackgroundResource(Resource.Drawable.Cancel2);
            btnNext.SetBackgroundResource(Resource.Drawable.EnterButton2);

            // Keeps the screen on only while the application is at the FlatRate step.
            if (AppInfo.CurrentStep == AppStep.FlatRate)
                pActivity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            lblVersion.Text = AppStart.VersionLabel;

            UpdateValue();

            btnBack.Click += new EventHandler(btnBack_Click);
            btnNext.Click += new EventHandler(btnNext_Click);

            // All number keys and the delete key share one handler, which tells them apart by each
            // button's Tag. The blank key gets no handler.
            btnKey0.Click += new EventHandler(btnKey_Click);
            btnKey1.Click += new EventHandler(btnKey_Click);
            btnKey2.Click += new EventHandler(btnKey_Click);
            btnKey3.Click += new EventHandler(btnKey_Click);
            btnKey4.Click += new EventHandler(btnKey_Click);
            btnKey5.Click += new EventHandler(btnKey_Click);
            btnKey6.Click += new EventHandler(btnKey_Click);
            btnKey7.Click += new EventHandler(btnKey_Click);
            btnKey8.Click += new EventHandler(btnKey_Click);
            btnKey9.Click += new EventHandler(btnKey_Click);
            btnKeyDelete.Click += new EventHandler(btnKey_Click);

            if (pHideBackBtn)
                btnBack.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The Tag of the pressed button is the text appended to Value. The delete key's tag is
        /// compared with BACK_SPACE_STRING, ignoring case.
        /// </summary>
        private void btnKey_Click(object sender, EventArgs e)
        {
            btnNext.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);

            var key = (sender as ImageButton).Tag.ToString();

            if (key.Equals(Globals_Core.BACK_SPACE_STRING, StringComparison.CurrentCultureIgnoreCase))
            {
                key = "";

                if (Value.Length > 0)
                    Value = StringUtils.Left(Value, Value.Length - 1);

                if (StringUtils.IsNullOrEmpty(Value) && pType == KeyPadType.Currency)
                    Value = Globals_Core.NULL_STRING;
            }

            if (Value.Equals(Globals_Core.NULL_STRING) && pType == KeyPadType.Currency)
            {
                while (Value.StartsWith(Globals_Core.NULL_STRING))
                    Value = Value.Substring(1);
            }

            // A key is appended only while Value is shorter than pMaxLength. With pMaxLength at 0,
            // no key is ever added. The delete key clears the key above so nothing is appended after it.
            if (!StringUtils.IsNullOrEmpty(key) && Value.Length < pMaxLength)
                Value += key;

            UpdateValue();
        }

        /// <summary>
        /// Treats Value as a count of hundredths, so "1234" gives 12.34. Any text that
        /// decimal.Parse rejects, such as letters from a Text keypad, returns zero instead of
        /// throwing.
        /// </summary>
        public static decimal GetValue()
        {
            try
            {
                return decimal.Parse(Value) / 100;
            }
            catch (Exception)
            {
            }

            return decimal.Zero;
        }

        /// <summary>
        /// Loads the keypad_wide layout into the activity and binds every view field to it. The
        /// field btnBack is bound to the view with id btnBackSpace, and lblValue to lblPrice.
        /// </summary>
        private void InitializeControls()
        {
            pActivity.SetContentView(Resource.Layout.keypad_wide);
            relativeLayout1 = pActivity.FindViewById<RelativeLayout>(Resource.Id.LayoutMain);
            imgHeaderBar = pActivity.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            imgLogo = pActivity.FindViewById<ImageView>(Resource.Id.imgLogo);
            btnNext = pActivity.FindViewById<Button>(Resource.Id.btnNext);
            btnBack = pActivity.FindViewById<Button>(Resource.Id.btnBackSpace);
            lblValue = pActivity.FindViewById<TextView>(Resource.Id.lblPrice);

            tableLayout1 = pActivity.FindViewById<TableLayout>(Resource.Id.tableLayout1);
            btnKey1 = pActivity.FindViewById<ImageButton>(Resource.Id.btn1);
            btnKey2 = pActivity.FindViewById<ImageButton>(Resource.Id.btn2);
            btnKey3 = pActivity.FindViewById<ImageButton>(Resource.Id.btn3);
            btnKey4 = pActivity.FindViewById<ImageButton>(Resource.Id.btn4);
            btnKey5 = pActivity.FindViewById<ImageButton>(Resource.Id.btn5);
            btnKey6 = pActivity.FindViewById<ImageButton>(Resource.Id.btn6);
            btnKey7 = pActivity.FindViewById<ImageButton>(Resource.Id.btn7);
            btnKey8 = pActivity.FindViewById<ImageButton>(Resource.Id.btn8);
            btnKey9 = pActivity.FindViewById<ImageButton>(Resource.Id.btn9);
            btnKeyBlank = pActivity.FindViewById<ImageButton>(Resource.Id.btnPoint);
            btnKey0 = pActivity.FindViewById<ImageButton>(Resource.Id.btn0);
            btnKeyDelete = pActivity.FindViewById<ImageButton>(Resource.Id.btnDelete);
            lblVersion = pActivity.FindViewById<TextView>(Resource.Id.lblVersion);
        }

        /// <summary>
        /// Recomputes the whole label from Value each time, and resets the text size to 30 sp first
        /// so a size reduced by an earlier call does not carry over.
        /// </summary>
        private void UpdateValue()
        {
            lblValue.InputType = InputTypes.Null;
            pTextSize = 30;
            lblValue.SetTextSize(ComplexUnitType.Sp, pTextSize);

            var amount = decimal.Zero;

            // GetValue runs only for a non-empty Value.
            if (Value != "")
                amount = GetValue();

            // A Currency keypad at zero shows only the symbol, with no formatted amount.
            if (amount == decimal.Zero && pType == KeyPadType.Currency)
                lblValue.Text = pCurrencySymbol;
            else if (StringUtils.IsNullOrEmpty(Value))
                lblValue.Text = pCurrencySymbol;
            else if (pType == KeyPadType.Currency)
            {
                if (pCurrency)
                    lblValue.Text = pCurrencySymbol + amount.ToString("c");
                else
                    lblValue.Text = amount.ToString("c");
            }
            else if (pType == KeyPadType.Number)
            {
                if (pCurrency)
                    lblValue.Text = pCurrencySymbol + Value;
                else
                    lblValue.Text = "$" + Value;
            }
            else
            {
                // Any type other than Currency and Number ends up here. For a Value of
                // "5551234567", inserting '(' at 0, ") " at 4 and '-' at 9 gives "(555) 123-4567",
                // and the label then shows "$(555) 123-4567".
                var b = new StringBuilder(Value);

                // A Value of one or two characters is padded to three and given ".00", so "12"
                // shows as "12 .00".
                if (Value.Length <= 2)
                    lblValue.Text = pCurrencySymbol + Value.PadRight(3) + ".00";
                else
                {
                    b.Insert(0, '(');
                    b.Insert(4, ") ");

                    // The dash goes in only when there are more than six characters, because the
                    // text before index 9 must already hold the area code and three more digits.
                    if (Value.Length > 6)
                        b.Insert(9, '-');

                    lblValue.Text = "$" + b.ToString();
                }

                if (pCurrency)
                    lblValue.Text = string.Format("{0}{1}", pCurrencySymbol, lblValue.Text.Trim());
            }

            // Long labels are shrunk by one sp, but only when pCurrency is set.
            if (lblValue.Text.Length > 22)
            {
                if (pCurrency)
                    lblValue.SetTextSize(ComplexUnitType.Sp, pTextSize - 1);
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            btnNext.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            // Passes true to move forward. Value stays in the static field for the next step to
            // read.
            AppStart.ProcessStep(true);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
            // Passes false to go back. Value is not cleared.
            AppStart.ProcessStep(false);
        }
    }
}
