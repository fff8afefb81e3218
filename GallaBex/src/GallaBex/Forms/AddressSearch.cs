/*
 * Builds the address search screen on the shared activity and fills its list with place
 * predictions fetched as the user types. Show inflates the layout, wires the back button, the list
 * and a text watcher, then starts a first search with the current address. SearchPlaces and the
 * list adapter share the static Places list: the search clears it and refills it from the
 * autocomplete response, and the adapter reads it back through GetPlaces whenever Bind is called.
 * Choosing a row stores its reference and opens the driving directions screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using LanvoDex;
using System.Net.Http;
using LanvoDex.GPS;
using GallaBex.Utils;
using static LanvoDex.GPS.GooglePlaces;

namespace GallaBex.Forms
{
    class AddressSearch
    {
		/// <summary>
		/// Static, so results and the selected reference outlive any one instance of this screen,
		/// and the adapter reads this same list object.
		/// </summary>
		public static List<GooglePlacesItem> Places = new List<GooglePlacesItem>();
		public static GenericAdapter<GooglePlacesItem> PlacesAdapter;
		public static string SelectedPlaceReference;

		protected RelativeLayout relativeLayout1;

		protected ImageView imgBackground;

		protected ImageView imgLogo;

		protected Button btnBack;

		protected TextView lblTitle;

		protected LinearLayout layoutSearch;

		protected EditText txtSearch;

		protected TextView lblResults;

		protected ListView lstPlaces;

		protected TextView tvNoResults;

		protected ImageView imgPoweredBy;

		protected TextView lblVersion;
        /// <summary>
        /// Every SetContentView and view lookup goes through this activity, which is read when the
        /// instance is created.
        /// </summary>
        private Activity activity = GallaBex.AppStart.MyApplication;

        public void Show()
		{
			InitializeViews();
			btnBack.SetBackgroundResource(Resource.Drawable.BackButton);
			btnBack.Click += new EventHandler(BtnBack_Click);
			lblVersion.Text = GallaBex.AppStart.VersionLabel;
			tvNoResults.Visibility = ViewStates.Gone;
			// Places is public and can be reassigned, so a null list is replaced before the
			// adapter is built around it.
			if (Places == null)
			{
				Places = new List<GooglePlacesItem>();
			}
			txtSearch.AddTextChangedListener(new SearchTextWatcher(this));
			// The adapter is given GetPlaces rather than a copy of the list, so each Bind picks up
			// whatever Places holds at that moment.
			PlacesAdapter = new GenericAdapter<GooglePlacesItem>(activity, Resource.Layout.PlaceListItem, GetPlaces);
			lstPlaces.Adapter = PlacesAdapter;
			lstPlaces.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(LstPlaces_ItemClick);
			lstPlaces.Focusable = true;
			// The location call runs before the current address is read, both for this first query
			// and for the coordinates SearchPlaces puts into the request URL.
			GallaBex.AppInfo.GetCurrentLocation(null);
			SearchPlaces(GallaBex.AppInfo.CurrentAddress.ShortAddress);
			txtSearch.RequestFocus();
			GallaBex.AppStart.ShowKeyboard(txtSearch);
		}

		private List<GooglePlacesItem> GetPlaces()
		{
			return Places;
		}

		private void LstPlaces_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			lstPlaces.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
			// e.Position indexes Places directly, which matches the row only because the adapter
			// draws its rows from that same list in order.
			GooglePlacesItem place = Places[e.Position];
			GallaBex.AppStart.HideKeyboard(txtSearch);
			// DrivingDirectionsList reads the reference as the destination's Placeid once it is shown.
			SelectedPlaceReference = GallaBex.AppInfo.DestinationAddress.Placeid = place.Prediction.reference;
			new GallaBex.Forms.DrivingDirectionsList().Show();
		}

		private void BtnBack_Click(object sender, EventArgs e)
		{
			btnBack.PerformHapticFeedback(FeedbackConstants.KeyboardTap, FeedbackFlags.IgnoreGlobalSetting);
			GallaBex.AppStart.HideKeyboard(txtSearch);
			GallaBex.AppStart.ProcessStep(false);
		}

		/// <summary>
		/// The list stays disabled while a search runs and is re-enabled only when there are
		/// results to pick.
		/// </summary>
		public async void SearchPlaces(string search)
		{
			lstPlaces.Enabled = false;
			// An empty query leaves earlier results untouched, and the list is re-enabled only if
			// some remain.
			if (StringUtils.IsNullOrEmpty(search))
			{
				lstPlaces.Enabled = (Places.Count > 0);
				return;
			}
			search = Java.Net.URLEncoder.Encode(search, "UTF-8");
			// Clearing and rebinding before the request empties the visible list, so stale rows
			// cannot be tapped while the response is pending.
			Places.Clear();
			lstPlaces.ClearChoices();
			lstPlaces.Invalidate();
			PlacesAdapter.Bind();
			// The format arguments fill the template in order: encoded query, latitude, longitude,
			// the constant 5000 and the API key.
			string url = string.Format(MapHelper.PlaceAutocompleteUrl, search, GallaBex.AppInfo.CurrentAddress.Latitude, GallaBex.AppInfo.CurrentAddress.Longitude, 5000, GallaBex.AppInfo.GOOGLE_API_KEY);
			using (HttpClient client = new HttpClient())
			{
				// If the request or the parsing throws, the empty handler below leaves the list
				// disabled from the start of this method and unbound to anything added before the
				// throw.
				try
				{
					foreach (GooglePlaces.Predictions prediction in JsonConvert.DeserializeObject<GooglePlaces>(await client.GetStringAsync(url)).predictions)
					{
						// Only predictions with more than three terms are kept, so one with
						// exactly three terms is dropped.
						if (prediction.terms.Count > 3)
						{
							Places.Add(new GooglePlacesItem(prediction));
						}
					}
					if (Places.Count > 0)
					{
						lstPlaces.Invalidate();
						PlacesAdapter.Bind();
					}
					lstPlaces.Enabled = (Places.Count > 0);
				}
				catch (Exception)
				{
				}
			}
		}

		private void InitializeViews()
		{
			activity.SetContentView(Resource.Layout.AddressSearch);
			relativeLayout1 = activity.FindViewById<RelativeLayout>(Resource.Id.relativeLayout1);
			imgBackground = activity.FindViewById<ImageView>(Resource.Id.imgBackground);
			imgLogo = activity.FindViewById<ImageView>(Resource.Id.imgLogo);
			btnBack = activity.FindViewById<Button>(Resource.Id.btnBack);
			lblTitle = activity.FindViewById<TextView>(Resource.Id.lblTitle);
			layoutSearch = activity.FindViewById<LinearLayout>(Resource.Id.layoutSearch);
			txtSearch = activity.FindViewById<EditText>(Resource.Id.txtSearch);
			lblResults = activity.FindViewById<TextView>(Resource.Id.lblResults);
			lstPlaces = activity.FindViewById<ListView>(Resource.Id.lstPlaces);
			tvNoResults = activity.FindViewById<TextView>(Resource.Id.tvNoResults);
			imgPoweredBy = activity.FindViewById<ImageView>(Resource.Id.imgPoweredBy);
			lblVersion = activity.FindViewById<TextView>(Resource.Id.lblVersion);
		}

		public AddressSearch()
		{
		}

		/// <summary>
		/// Forwards each finished edit of the search box to SearchPlaces; the before and on-change
		/// callbacks exist only to satisfy ITextWatcher.
		/// </summary>
		protected class SearchTextWatcher : Java.Lang.Object, ITextWatcher
		{
			private AddressSearch owner;

			public SearchTextWatcher(AddressSearch owner)
			{
				this.owner = owner;
			}

			public void AfterTextChanged(IEditable s)
			{
				string text = s.ToString().Trim();
				// Whitespace-only text trims to empty and starts no request, so the previous
				// results stay on screen.
				if (!StringUtils.IsNullOrEmpty(text))
				{
					owner.SearchPlaces(text);
				}
			}

			public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
			{
			}

			public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
			{
			}
		}
	}
}
