/*
 * Shows the end-of-ride screen and fills it with fare, optional surcharge, tolls and passenger
 * rows taken from AppStart.ChargeInfo. The rows are bound to a shared adapter, which gets them
 * through the _get_values callback. Show also starts a location request, and any successful fix is
 * written with a reverse-geocoded address into ChargeInfo.GpsEnd. A timer, ten seconds unless one
 * is passed in, moves the app from RideEnded to NoRide. Tapping charge disables that timer and
 * advances the step, and tapping the tolls or passengers row jumps to that step.
 */
using System;

using Android.App;
using Android.Widget;

using System.Threading.Tasks;
using System.Collections.Generic;
using LanvoDex;
using Xamarin.Geolocation;
using LanvoDex.GPS;
using System.Timers;

using GallaBex.Enums;
using GallaBex.Utils;

namespace GallaBex.Forms
{
    public class RideEnded
    {
        /// <summary>
        /// One row of the details list: a title, a decimal amount, a type that picks the number
        /// format and target step, and flags for tap handling and text size.
        /// </summary>
        public class ListItem : IViewFillable
        {
            string _title;
            decimal _value;
            bool _selectable = false;
            bool _largerfont = false;
            ConfirmBaseType _type;

            public string Title
            {
                get { return _title; }
                set { _title = value; }
            }

            public decimal Value
            {
                get { return _value; }
                set { _value = value; }
            }

            public bool Selectable
            {
                get { return _selectable; }
                set { _selectable = value; }
            }

            public bool LargerFont
            {
                get { return _largerfont; }
                set { _largerfont = value; }
            }

            public ConfirmBaseType Type
            {
                get { return _type; }
                set { _type = value; }
            }

            #region IViewFillable implementation

            /// <summary>
            /// Both labels are first set to 40 dip and raised to 44 only when LargerFont is set,
            /// and the next-arrow image is hidden on every row. Passengers values use
            /// CURRENCY_FORMAT_INTEGER, and every other type uses CURRENCY_FORMAT.
            /// </summary>
            public void FillView(Android.Views.View v)
            {
                TextView lblTitle = v.FindViewById<TextView>(Resource.Id.lblTitle);
                TextView lblValue = v.FindViewById<TextView>(Resource.Id.lblValue);
                ImageView imgNext = v.FindViewById<Android.Widget.ImageView>(Resource.Id.imageNext);

                lblTitle.Text = Title;
                lblValue.Text = Value.ToString(Type == ConfirmBaseType.Passengers ? Constants.CURRENCY_FORMAT_INTEGER : Constants.CURRENCY_FORMAT);

                lblTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 40);
                lblValue.SetTextSize(Android.Util.ComplexUnitType.Dip, 40);

                if (LargerFont)
                {
                    lblTitle.SetTextSize(Android.Util.ComplexUnitType.Dip, 44);
                    lblValue.SetTextSize(Android.Util.ComplexUnitType.Dip, 44);
                }

                imgNext.Visibility = Android.Views.ViewStates.Gone;
            }

            #endregion
        }

        /// <summary>
        /// The constructor always assigns this again, so this initializer only matters before the
        /// constructor body runs.
        /// </summary>
        private Activity _parent = AppStart.MyApplication;
        private List<ListItem> _current_values;

        /// <summary>
        /// Static, so all instances share it; each call to Show replaces it with a new adapter.
        /// </summary>
        public static GenericAdapter<ListItem> myGenericAdapter;

        public System.Timers.Timer MyTimer;

        #region Layout Members

        protected Android.Widget.RelativeLayout relativeLayout1;
        protected Android.Widget.ImageView imgHeaderBar;
        protected Android.Widget.ImageView imgLogo;
        protected Android.Widget.ListView lvDetails;
        protected Android.Widget.Button btnCharge;
        protected Android.Widget.TextView lblVersion;

        #endregion

        /// <summary>
        /// Either argument may be null: the parent then falls back to AppStart.MyApplication, and
        /// the timer to a new 10000 ms (ten-second) timer.
        /// </summary>
        public RideEnded(Activity pActivity = null, System.Timers.Timer pTimer = null)
        {
            _parent = pActivity ?? AppStart.MyApplication;
            MyTimer = pTimer ?? new System.Timers.Timer(10000);
        }

        public void Show()
        {
            _load_layout();

            myGenericAdapter = new GenericAdapter<ListItem>(_parent, Resource.Layout.ItemRideEnded, _get_values, true);
            lvDetails.ItemClick += LvDetails_ItemClick;
            lvDetails.Adapter = myGenericAdapter;

            lblVersion.Text = AppStart.VersionLabel;

            // Any exception thrown while creating the locator or starting the request is
            // swallowed, so the rest of Show still runs.
            try
            {
                Xamarin.Geolocation.Geolocator locator = new Geolocator(_parent)
                {
                    DesiredAccuracy = 50
                };

                TaskScheduler tScheduler;

                try
                {
                    // FromCurrentSynchronizationContext throws when the calling thread has no
                    // synchronization context; the default scheduler then runs the continuation on
                    // the thread pool instead.
                    tScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                }
                catch (Exception)
                {
                    tScheduler = TaskScheduler.Default;
                }

                // Milliseconds the position request may take.
                int timeout = 3000;

                locator.GetPositionAsync(timeout).ContinueWith(t =>
                {
                    // A faulted or cancelled request, such as one that hits the timeout, leaves
                    // GpsEnd unchanged.
                    if (t.Status == TaskStatus.RanToCompletion)
                    {
                        // A latitude of exactly 0 is treated as no fix, and nothing is stored.
                        if (t.Result.Latitude == 0) { return; }

                        Position p = t.Result;

                        AppStart.ChargeInfo.GpsEnd = new MobileTransWebAPI.Models.GPSInfo();
                        AppStart.ChargeInfo.GpsEnd.GpsTime = System.DateTime.UtcNow.ToString();
                        AppStart.ChargeInfo.GpsEnd.Lat = p.Latitude;
                        AppStart.ChargeInfo.GpsEnd.Lng = p.Longitude;
                        AppStart.ChargeInfo.GpsEnd.Method = "note5android";

                        // The reverse geocode runs synchronously inside the continuation, and the
                        // address is the street and city joined by one space.
                        ReverseGeoCodeDetail geo = MapHelper.ReverseGeoCode((decimal)p.Latitude, (decimal)p.Longitude);

                        AppStart.ChargeInfo.GpsEnd.Address = String.Format("{0} {1}", geo.Street, geo.City);
                    }
                }, tScheduler);
            }
            catch (Exception)
            {

            }

            // Builds _current_values after the adapter was created, since the adapter holds only
            // the _get_values callback.
            _display_values();

            btnCharge.Click += new System.EventHandler(_btnCharge_click);

            // Each call to Show adds another Elapsed handler to MyTimer.
            MyTimer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
            MyTimer.Start();
        }

        /// <summary>
        /// Raised by System.Timers.Timer, by default on a thread-pool thread. The step is reset
        /// only while it is still RideEnded, so a move to Tolls or Passengers is not overridden.
        /// Disabling afterwards makes it act once.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (AppInfo.CurrentStep == AppStep.RideEnded)
                {
                    AppInfo.CurrentStep = AppStep.NoRide;
                    AppStart.DisplayStep();
                }

                MyTimer.Enabled = false;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// The timer is stopped before ProcessStep so the timeout cannot reset the step after the
        /// charge proceeds.
        /// </summary>
        void _btnCharge_click(object sender, EventArgs e)
        {
            MyTimer.Enabled = false;
            AppStart.ProcessStep(true);
        }

        /// <summary>
        /// Row order sets the list positions that LvDetails_ItemClick indexes. Fare is at 0, and
        /// the surcharge is at 1 only when MiscFee is non-zero. With MiscFee 0, Tolls is at 1 and
        /// Passengers at 2; otherwise they are at 2 and 3.
        /// </summary>
        private void _display_values()
        {
            ChargeInfo chargeInfo = AppStart.ChargeInfo;

            _current_values = new List<ListItem>();

            _current_values.Add(new ListItem { Selectable = false,  Title = "Fare", Value = chargeInfo.Fare, Type = ConfirmBaseType.Fare });

            if (chargeInfo.MiscFee != 0)
            {
                _current_values.Add(new ListItem { Selectable = false,  Title = "Surcharge", Value = chargeInfo.MiscFee, Type = ConfirmBaseType.MiscFee });
            }

            _current_values.Add(new ListItem { Selectable = true,   Title = "Tolls", Value = chargeInfo.Tolls, Type = ConfirmBaseType.Tolls });
            _current_values.Add(new ListItem { Selectable = true,   Title = "Passengers", Value = chargeInfo.Passengers, Type = ConfirmBaseType.Passengers });
        }

        /// <summary>
        /// Replaces the activity's content view, so every field below must be looked up again after
        /// each call, before Show wires handlers.
        /// </summary>
        private void _load_layout()
        {
            _parent.SetContentView(Resource.Layout.RideEnded);

            relativeLayout1 = _parent.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgHeaderBar = _parent.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            imgLogo = _parent.FindViewById<ImageView>(Resource.Id.imgLogo);
            lvDetails = _parent.FindViewById<ListView>(Resource.Id.lvDetails);
            btnCharge = _parent.FindViewById<Button>(Resource.Id.btnCharge);
            lblVersion = _parent.FindViewById<TextView>(Resource.Id.lblVersion);
        }

        private List<ListItem> _get_values()
        {
            return _current_values;
        }

        void LvDetails_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            lvDetails.PerformHapticFeedback(Android.Views.FeedbackConstants.KeyboardTap, Android.Views.FeedbackFlags.IgnoreGlobalSetting);

            // The tapped position maps straight into _current_values, which relies on the adapter
            // rows matching this list's order.
            ListItem li = _current_values[e.Position];

            // Fare and Surcharge rows only give haptic feedback.
            if (li.Selectable == false) { return; }

            _select_item(li);
        }

        /// <summary>
        /// Only Tolls and Passengers change CurrentStep; for any other type DisplayStep still runs
        /// with the step unchanged.
        /// </summary>
        private void _select_item(ListItem li)
        {
            switch (li.Type)
            {
                case ConfirmBaseType.Tolls:
                    AppInfo.CurrentStep = AppStep.Tolls;
                    break;
                case ConfirmBaseType.Passengers:
                    AppInfo.CurrentStep = AppStep.Passengers;
                    break;
            }

            AppStart.DisplayStep();
        }

    }
}
