/*
 * Shows turn-by-turn driving directions to the current destination and keeps them updated while
 * the screen is open. Show binds the layout's views, then ShowDetails looks up the destination
 * place on a background thread and stores the result in AppInfo.DestinationAddress. Back on the UI
 * thread, it fetches the first set of directions and starts a 500 ms timer. Each tick refreshes
 * the directions, but a new request goes out at most once every 10 seconds. The mLeft flag, set by
 * Back, is checked on the UI thread before each refresh, so nothing more runs after the user
 * leaves.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;


using RestSharp;
using ZXing.Mobile;
using LanvoDex;
using Newtonsoft.Json;
using Android.Util;
using LanvoDex.GPS;

namespace GallaBex.Forms
{
    public class DrivingDirectionsList
    {
        /// <summary>
        /// Created only in ShowDetails. It stays null until the place lookup finishes, so the Back
        /// handler checks for null before disabling it.
        /// </summary>
        public System.Timers.Timer mMapTimer;
        /// <summary>
        /// Read only on the UI thread, inside RunOnUiThread callbacks, so it always sees the value
        /// that Back set.
        /// </summary>
        private bool mLeft;
        /// <summary>
        /// Replaced with a new list on each Resume(dest) call. A list with no steps leaves
        /// lblDetails showing the previous directions.
        /// </summary>
        private List<string> listRoutes;
        /// <summary>
        /// Time of the last directions request. It starts at DateTime.MinValue, so the first check
        /// always passes the 10-second gate.
        /// </summary>
        private DateTime requestTime;
        protected Android.Widget.RelativeLayout relativeLayout1;
        protected Android.Widget.ImageView imgHeaderBar;
        protected Android.Widget.ImageView imgLogo;
        protected Android.Widget.TextView lblDestination;
        protected Android.Widget.Button btnBack;
        protected Android.Widget.ListView lvDetails;
        protected Android.Widget.TextView lblDetails;
        protected Android.Widget.TextView lblVersion;
        private Activity mActivity;
        /// <summary>
        /// Row model for a list view. It shows Title on the first line at 44sp, blanks the second
        /// line and hides the icon.
        /// </summary>
        public class ListItem : IViewFillable
        {
            public string Title { get; set; }

            public void FillView(Android.Views.View v)
            {
                TextView txt = v.FindViewById<TextView>(Resource.Id.lvLine1);
                TextView txt2 = v.FindViewById<TextView>(Resource.Id.lvLine2);
                ImageView icon = v.FindViewById<ImageView>(Resource.Id.lvimageView1);
                txt.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                txt2.SetTextSize(Android.Util.ComplexUnitType.Sp, 44);
                icon.Visibility = Android.Views.ViewStates.Gone;

                txt2.Text = "";
                txt.Text = this.Title;

            }
        }
        public static GenericAdapter<ListItem> myGenericAdapter;
        /// <summary>
        /// With no activity passed in, it falls back to AppStart.MyApplication, which is used for
        /// SetContentView and every view lookup.
        /// </summary>
        public DrivingDirectionsList(Activity pActivity = null)
        {
            mActivity = pActivity ?? AppStart.MyApplication;
        }

        public void Show()
        {
            // Must run first, because every line below uses the view fields that it assigns.
            InitializeComponent();
            AppInfo.GetCurrentLocation(null);

            this.lblVersion.Text = AppStart.VersionLabel;
            // Leaving stops further refreshes, also those of a lookup or a tick still on its way.
            btnBack.Click += (c,e)=> { mLeft = true; if (mMapTimer != null) mMapTimer.Enabled = false; AppStart.DisplayStep(); };
            // Shows the destination as it was before the lookup. Resume(dest) rewrites this label
            // after ShowDetails has replaced AppInfo.DestinationAddress.
            lblDestination.Text = "Parking " + AppInfo.DestinationAddress.ShortAddress;
            ShowDetails();
        }
        protected void InitializeComponent()
        {
            mActivity.SetContentView(Resource.Layout.DirectionList);

            relativeLayout1 = mActivity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
            imgHeaderBar = mActivity.FindViewById<ImageView>(Resource.Id.imgHeaderBar);
            imgLogo = mActivity.FindViewById<ImageView>(Resource.Id.imgLogo);
            lblDestination = mActivity.FindViewById<TextView>(Resource.Id.lblDestination);
            btnBack = mActivity.FindViewById<Button>(Resource.Id.btnBack);
            lvDetails = mActivity.FindViewById<ListView>(Resource.Id.lvDetails);
            lblDetails = mActivity.FindViewById<TextView>(Resource.Id.lblDetails);
            lblVersion = mActivity.FindViewById<TextView>(Resource.Id.lblVersion);
        }

        private void ShowDetails()
        {
            AppStart.ShowPleaseWait();
            new System.Threading.Thread(async () => {
                GooglePlaceDetail placeDetail = await MapHelper.PlaceDetail(AppInfo.DestinationAddress.Placeid, AppInfo.GOOGLE_API_KEY);
                // A null lookup becomes an empty detail, so the property reads below still run and
                // give an address with empty fields.
                if(placeDetail == null)
                {
                    placeDetail = new GooglePlaceDetail();
                }
                Address addr = new Address();
                // Name is filled only when it differs from the street, so a place named after its
                // street does not show the street twice.
                if (placeDetail.result != null && placeDetail.result.name != placeDetail.Street)
                {
                    addr.Name = placeDetail.result.name;
                }
                addr.Street = placeDetail.Street;
                addr.City = placeDetail.City;
                addr.State = placeDetail.State;
                addr.Country = placeDetail.Country;
                try { addr.ZIP = placeDetail.ZipCode; } catch (Exception ex1) { }
                // If the result or its geometry is missing, the exception is swallowed and
                // Latitude/Longitude keep the Address defaults.
                try
                {
                    addr.Latitude = (double)placeDetail.result.geometry.location.lat;
                    addr.Longitude = (double)placeDetail.result.geometry.location.lng;
                } catch (Exception ex) { };

                // Replaces the global destination, so later timer-driven Resume() calls use this
                // looked-up address.
                AppInfo.DestinationAddress = addr;
                AppStart.MyApplication.RunOnUiThread(() =>
                {
                    // Back may be pressed while the lookup runs. In that case only the wait
                    // indicator is cleared, and no fetch or timer is started.
                    if (mLeft)
                    {
                        AppStart.HidePleaseWait();
                        return;
                    }

                    // Fetches directions right away instead of waiting for the first tick.
                    Resume(addr);

                    // The timer is created only after the place lookup finishes, and not at all
                    // once Back has left the screen.
                    mMapTimer = new System.Timers.Timer(500);
                    mMapTimer.Elapsed += MMapTimer_Elapsed;
                    // Although AutoReset is on, the Elapsed handler stops the timer and restarts
                    // it only after its UI-thread work, so ticks do not queue up.
                    mMapTimer.AutoReset = true;
                    mMapTimer.Start();
                    AppStart.HidePleaseWait();
                });
            }).Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the refresh and the restart are handed to the UI
        /// thread.
        /// </summary>
        private void MMapTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            mMapTimer.Stop();
            AppStart.MyApplication.RunOnUiThread(() => {
                if (mLeft) return;
                Resume();
                mMapTimer.Start();
            });
        }

        /// <summary>
        /// Reads the destination at tick time and passes a callback to GetCurrentLocation that
        /// calls Resume(dest). Whether and when that callback runs depends on GetCurrentLocation.
        /// </summary>
        private void Resume()
        {
            var dest = AppInfo.DestinationAddress;
            if (dest == null) return;

            AppInfo.GetCurrentLocation(() => Resume(dest));
        }
        private void Resume(Address dest)
        {
            listRoutes = new List<string>();
            try
            {
                AppInfo.GetCurrentLocation(null);
                // Throttle: for example, ticks at 0.5 s to 9.5 s after a request do nothing, and
                // the first tick at or after 10 s sends the next request. requestTime is set
                // before the request, so a failed request also waits 10 s.
                if (DateTime.Now.Subtract(requestTime).TotalSeconds >= 10)
                {
                    requestTime = DateTime.Now;
                    // Shows the time of the last request (short time format) next to the version.
                    lblVersion.Text = AppStart.VersionLabel + "  - " + requestTime.ToString("t");
                    if (dest != null)
                    {
                        lblDestination.Text = "Parking " + AppInfo.DestinationAddress.ShortAddress;
                        new System.Threading.Thread(() =>
                        {
                            try
                            {
                                // Network call on a worker thread, from AppInfo.CurrentAddress as
                                // it is when the thread runs to dest. Any exception is swallowed,
                                // which leaves the display unchanged.
                                var dir = LanvoDex.GPS.MapHelper.DrivingDirections(new Coordinate((decimal)AppInfo.CurrentAddress.Latitude, (decimal)AppInfo.CurrentAddress.Longitude), new Coordinate((decimal)dest.Latitude, (decimal)dest.Longitude), true);
                                AppStart.MyApplication.RunOnUiThread(() =>
                                {
                                    if (dir != null)
                                    {

                                        if (dir.routes != null)
                                        {
                                            try
                                            {
                                                foreach (var r in dir.routes)
                                                {
                                                    foreach (var l in r.legs)
                                                    {
                                                        foreach (var s in l.steps)
                                                        {
                                                            // Flattens every route, leg and step in order into
                                                            // one "instruction (distance)" entry.
                                                            // html_instructions keeps its markup for
                                                            // Html.FromHtml below.
                                                            listRoutes.Add(string.Format("{0} ({1})", s.html_instructions, s.distance.text));
                                                        }
                                                    }
                                                }
                                                if (listRoutes.Count > 0)
                                                {
                                                    var sText = string.Join("<br />", listRoutes);
                                                    lblDetails.TextFormatted = Html.FromHtml(sText);
                                                }
                                            }
                                            catch (Exception ex2)
                                            {
                                            }
                                        }
                                    }
                                });
                            }
                            catch (Exception)
                            {
                            }
                        }).Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
