/*
 * Runs the destination search and directions screens against map answers, either those of the ride
 * server or those of the local Maps listener, with MapHelper.BaseUrl pointed at it. The results
 * are read from screen dumps, from AppInfo.DestinationAddress and, through reflection, from
 * Address's private fields. These show what parsing kept. A last test checks Address properties
 * without a device.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GallaBex.Enums;
using GallaBex.Forms;
using LanvoDex;
using LanvoDex.GPS;
using Xunit;

namespace GallaBex.Tests
{
    // Destination search and driving directions, against the ride service's map endpoints.
    [Collection("CardReader")]
    public class DirectionsTests
    {
        /// <summary>
        /// The private fields are read by reflection; a wrong name gives a null FieldInfo, and
        /// GetValue on it then throws.
        /// </summary>
        static object Field(Address a, string name) => typeof(Address).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(a);

        /// <summary>
        /// Until polls the live host screen until the text appears, giving false once ms have
        /// passed.
        /// </summary>
        static bool Until(Device d, string text, int ms) => SpinWait.SpinUntil(() => d.Host.Screen().Contains(text), ms);

        [Fact]
        public void SearchListsPlacesAndTheChosenOnesDirectionsRefreshAsThePositionMoves()
        {
            using var d = new Device().Start();
            d.Login();
            // The GPS position is set first so the search has a position to seed from; a long tap
            // on the logo opens the settings grid, whose fourth item opens the destination search.
            d.Run("gps 40.7350 -74.1700", "longtap imgLogoWhite", "item gridMenuButtons 3");
            Assert.Equal(AppStep.EnterDestination, AppInfo.CurrentStep);
            d.Sees("#1 lvLine1 TextView \"Newark Penn Station, 1 Raymond Plaza W, Newark, NJ, US\"", "type txtSearch newark");

            // Picking the second row shows the first instruction with its distance from the
            // current position.
            var s = d.Sees("Head toward Newark Penn Station (0.3 mi)", "item lstPlaces 1");
            Assert.Contains("lblDestination TextView \"Parking 1 Raymond Plaza W, Newark\"", s);
            var a = AppInfo.DestinationAddress;
            // These checks show the picked place's coordinates and its name, state, ZIP and
            // country as stored in private fields.
            Assert.Equal((40.7347, -74.1644), (a.Latitude, a.Longitude));
            Assert.Equal(new object[] { "Newark Penn Station", "NJ", "07102", "USA" },
                new[] { Field(a, "mName"), Field(a, "mState"), Field(a, "mZIP"), Field(a, "mCountry") });

            // Directions are asked again at most every ten seconds.
            d.Run("gps 40.6907 -74.1775");
            // The 15-second wait is longer than the ten-second interval, so one refresh must fall
            // inside it.
            Assert.True(Until(d, "Head toward Newark Penn Station (3.1 mi)", 15000), d.Host.Screen());

            // Back redraws the search, seeded from the position's address (near the airport).
            d.Sees("Newark Airport Terminal B, 3 Brewster Rd", "tap btnBack");
            // A query with no matches leaves the place list empty and disabled.
            Assert.Contains("lstPlaces ListView disabled rows=0", d.Sees("txtSearch EditText \"zzzz\"", "type txtSearch zzzz"));
            Assert.Contains("gridMenuButtons GridView", d.Run("tap btnBack"));
        }

        // A map service answering autocomplete with one prediction of four terms and one of three,
        // place details whose name is its street (after DetailsDelay ms), and {} to the rest.
        internal sealed class Maps : IDisposable
        {
            /// <summary>
            /// A bound TcpListener on port 0 gets a free loopback port from the system, and
            /// HttpListener then listens on that port.
            /// </summary>
            readonly HttpListener http = new HttpListener();
            public readonly string Url;
            /// <summary>
            /// DetailsDelay is read by the listener thread; Directions counts directions requests
            /// and is incremented with Interlocked because the test reads it from another thread.
            /// </summary>
            public int DetailsDelay, Directions;

            public Maps()
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
                l.Stop();
                http.Prefixes.Add(Url);
                http.Start();
                new Thread(() =>
                {
                    try
                    {
                        // Requests are served one at a time; once Dispose closes the listener,
                        // GetContext throws and the catch ends the thread.
                        while (true)
                        {
                            var c = http.GetContext();
                            var path = c.Request.Url.AbsolutePath;
                            // Holding back the details reply leaves time for a test to act while a
                            // place is still being looked up.
                            if (path.Contains("details")) Thread.Sleep(DetailsDelay);
                            if (path.Contains("directions")) Interlocked.Increment(ref Directions);
                            var body = path.Contains("autocomplete")
                                ? "{\"predictions\":[{\"description\":\"Four terms\",\"reference\":\"p4\",\"terms\":[{},{},{},{}]},{\"description\":\"Three terms\",\"reference\":\"p3\",\"terms\":[{},{},{}]}]}"
                                : path.Contains("details")
                                ? "{\"result\":{\"name\":\"5 Main St\",\"address_components\":[{\"long_name\":\"5\",\"types\":[\"street_number\"]},{\"long_name\":\"Main St\",\"types\":[\"route\"]},{\"long_name\":\"Toronto\",\"types\":[\"locality\"]},{\"long_name\":\"Canada\",\"types\":[\"country\"]}]}}"
                                : "{}";
                            var b = Encoding.UTF8.GetBytes(body);
                            c.Response.OutputStream.Write(b);
                            c.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            public void Dispose() => http.Close();
        }

        [Fact]
        public void OnlyPredictionsOfMoreThanThreeTermsAreListedAndANameLikeTheStreetIsLeftOut()
        {
            using var maps = new Maps();
            using var d = new Device(false).Start();
            MapHelper.BaseUrl = maps.Url;
            // The test jumps straight to the search step and waits until the host is idle before
            // typing.
            d.Host.Invoke(() => { AppInfo.CurrentStep = AppStep.EnterDestination; AppStart.DisplayStep(); });
            d.Host.WaitIdle();
            var s = d.Sees("#0 lvLine1 TextView \"Four terms\"", "type txtSearch main");
            // Of the two predictions, only the one with four terms is listed.
            Assert.Contains("lstPlaces ListView rows=1", s);

            d.Sees("Parking 5 Main St, Toronto", "item lstPlaces 0");
            var a = AppInfo.DestinationAddress;
            // The details name equals the street of the address, so no separate name is stored.
            Assert.Null(Field(a, "mName"));
            Assert.Equal("Canada", Field(a, "mCountry"));
            d.Run("tap btnBack");

            // Back while the place is still looked up leaves for good: no directions follow.
            maps.DetailsDelay = 1000;
            d.Run("type txtSearch main");
            // The pick runs on another task so that the test thread can press Back while the
            // details reply is held for 1000 ms; the 300 ms pause lets the request start first.
            var pick = Task.Run(() => d.Host.Run("item lstPlaces 0"));
            Thread.Sleep(300);
            d.Host.Invoke(() => AppStart.MyApplication.FindViewById<Android.Widget.Button>(Resource.Id.btnBack).PerformClick());
            pick.Wait();
            // The count is taken after the pick returns, and then 2 seconds pass; an unchanged
            // count means no directions were requested after Back.
            var asked = maps.Directions;
            Thread.Sleep(2000);
            d.Host.WaitIdle();
            Assert.Equal(asked, maps.Directions);
            Assert.Contains("txtSearch EditText", d.Run());
        }

        [Fact]
        public void ShortAddressIsStreetAndCityAndUsCountriesAreUsa()
        {
            Assert.Equal("1 Raymond Plaza W, Newark", new Address { Street = "1 Raymond Plaza W", City = "Newark" }.ShortAddress);
            // A missing country, "us" and "United States" are all stored as USA.
            foreach (var c in new[] { null, "us", "United States" })
                Assert.Equal("USA", Field(new Address { Country = c }, "mCountry"));
        }
    }
}
