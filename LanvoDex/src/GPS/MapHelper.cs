/*
 * Calls the map web service. Each public method builds a relative path, and GetAsync appends it to
 * BaseUrl, fetches the body with a fresh HttpClient and deserializes the JSON into the matching
 * class. ReverseGeoCode and DrivingDirections block on Result, and PlaceDetail hands back its
 * task. The detail classes read address_components through Component and Street, which answer an
 * empty string for any missing piece.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace LanvoDex.GPS
{
    /// <summary>
    /// The map web service calls: place autocomplete, place details, reverse geocode and driving
    /// directions, against BaseUrl (the MAPS_URL setting).
    /// </summary>
    public static class MapHelper
    {
        /// <summary>
        /// This is a mutable static that every request and PlaceAutocompleteUrl read at call time,
        /// so reassigning it redirects all later calls. It must end in a slash, because paths are
        /// appended without one.
        /// </summary>
        public static string BaseUrl = "https://maps.googleapis.com/";

        /// <summary>
        /// {0} the search text, {1},{2} the position, {3} the radius in meters, {4} the API key.
        /// </summary>
        public static string PlaceAutocompleteUrl
        {
            // The URL is built on each get from the current BaseUrl. The caller fills the
            // placeholders with string.Format and must escape the input and format the numbers
            // itself.
            get { return BaseUrl + "maps/api/place/autocomplete/json?input={0}&location={1},{2}&radius={3}&key={4}"; }
        }

        // Callers block on Result, some on the UI thread: the rest must not wait for that thread.
        static async Task<T> GetAsync<T>(string pPath)
        {
            // Each request gets a new client, disposed once the body is read. GetStringAsync
            // throws on a non-success status, and callers that wait on Result see that as an
            // AggregateException.
            using (HttpClient lClient = new HttpClient())
            {
                return JsonConvert.DeserializeObject<T>(await lClient.GetStringAsync(BaseUrl + pPath).ConfigureAwait(false));
            }
        }

        public static ReverseGeoCodeDetail ReverseGeoCode(decimal pLat, decimal pLng)
        {
            // The invariant culture keeps the decimal point. For example, 40.5m and -73.25m give
            // latlng=40.5,-73.25, where a comma-decimal culture would give 40,5,-73,25 and break
            // the pair.
            return GetAsync<ReverseGeoCodeDetail>(string.Format(CultureInfo.InvariantCulture, "maps/api/geocode/json?latlng={0},{1}", pLat, pLng)).Result;
        }

        public static Task<GooglePlaceDetail> PlaceDetail(string pPlaceId, string pKey)
        {
            // The place id is escaped, and a null id becomes empty. This call does not block, so
            // the caller awaits the task or waits on it.
            return GetAsync<GooglePlaceDetail>(string.Format("maps/api/place/details/json?placeid={0}&key={1}", Uri.EscapeDataString(pPlaceId ?? ""), pKey));
        }

        public static GoogleDirections DrivingDirections(Coordinate pFrom, Coordinate pTo, bool pSensor)
        {
            // Coordinates are formatted invariantly for the same reason as in ReverseGeoCode.
            // pSensor is spelled out as lowercase true or false, because bool.ToString would give
            // True.
            return GetAsync<GoogleDirections>(string.Format(CultureInfo.InvariantCulture, "maps/api/directions/json?origin={0},{1}&destination={2},{3}&sensor={4}&mode=driving",
                pFrom.Latitude, pFrom.Longitude, pTo.Latitude, pTo.Longitude, pSensor ? "true" : "false")).Result;
        }

        /// <summary>
        /// The long name of the first address component of the given type.
        /// </summary>
        internal static string Component(List<AddressComponents> pComponents, string pType)
        {
            // A null list and a list with no component of pType both end as an empty string, never
            // null. When several components match, the first in list order wins.
            var lComponent = pComponents == null ? null : pComponents.FirstOrDefault(c => c.types.Contains(pType));
            return lComponent == null ? "" : lComponent.long_name;
        }

        internal static string Street(List<AddressComponents> pComponents)
        {
            // Number and route are joined with a space, then trimmed. For example, 12 and Main St
            // give "12 Main St", only Main St gives "Main St", and neither gives "".
            return (Component(pComponents, "street_number") + " " + Component(pComponents, "route")).Trim();
        }
    }

    public class Coordinate
    {
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }

        public Coordinate(decimal pLatitude, decimal pLongitude)
        {
            Latitude = pLatitude;
            Longitude = pLongitude;
        }
    }

    public class GooglePlaces
    {
        /// <summary>
        /// The list is initialized so that a response without predictions leaves it empty rather
        /// than null.
        /// </summary>
        public List<Predictions> predictions = new List<Predictions>();

        public class Predictions
        {
            public string description { get; set; }
            public string reference { get; set; }
            public List<Term> terms = new List<Term>();
        }

        public class Term
        {
            public string value { get; set; }
        }
    }

    /// <summary>
    /// One suggestion of the address search list; its row is a single TextView.
    /// </summary>
    public class GooglePlacesItem : IViewFillable
    {
        public GooglePlaces.Predictions Prediction { get; set; }

        public GooglePlacesItem(GooglePlaces.Predictions pPrediction)
        {
            Prediction = pPrediction;
        }

        /// <summary>
        /// The row view must be a TextView, or the cast throws InvalidCastException.
        /// </summary>
        public void FillView(View v)
        {
            ((TextView)v).Text = Prediction.description;
        }
    }

    public class GeoCodeResult
    {
        public string name { get; set; }
        public List<AddressComponents> address_components = new List<AddressComponents>();
        public Geometry geometry { get; set; }
    }

    public class GooglePlaceDetail
    {
        public GeoCodeResult result { get; set; }

        /// <summary>
        /// When result is missing, every address property below gives an empty string instead of
        /// throwing.
        /// </summary>
        List<AddressComponents> Components { get { return result == null ? null : result.address_components; } }
        public string Street { get { return MapHelper.Street(Components); } }
        public string City { get { return MapHelper.Component(Components, "locality"); } }
        public string State { get { return MapHelper.Component(Components, "administrative_area_level_1"); } }
        public string Country { get { return MapHelper.Component(Components, "country"); } }
        public string ZipCode { get { return MapHelper.Component(Components, "postal_code"); } }
    }

    public class ReverseGeoCodeDetail
    {
        public List<GeoCodeResult> results = new List<GeoCodeResult>();

        /// <summary>
        /// Only the first result is read, and an empty results list makes Street and City empty
        /// strings.
        /// </summary>
        List<AddressComponents> Components { get { return results.Count == 0 ? null : results[0].address_components; } }
        public string Street { get { return MapHelper.Street(Components); } }
        public string City { get { return MapHelper.Component(Components, "locality"); } }
    }

    public class GoogleDirections
    {
        public List<Route> routes = new List<Route>();

        public class TextValue
        {
            public string text { get; set; }
        }

        public class Route
        {
            public List<Leg> legs = new List<Leg>();
        }

        public class Leg
        {
            public List<Step> steps = new List<Step>();
        }

        public class Step
        {
            public string html_instructions { get; set; }
            public TextValue distance { get; set; }
        }
    }
}
