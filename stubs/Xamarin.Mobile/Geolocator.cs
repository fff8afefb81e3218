// Stand-in for Xamarin.Geolocation.Geolocator and Position: the device's GPS, whose fix is the
// position the device shell's `gps LAT LNG` command gave (Android.Locations.DeviceLocation).
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Locations;

namespace Xamarin.Geolocation
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Geolocator
    {
        public Geolocator(Context context)
        {
        }

        public double DesiredAccuracy { get; set; }

        /// <summary>
        /// Answers with the current fix; without one, fails once the timeout (ms) has passed.
        /// </summary>
        public async Task<Position> GetPositionAsync(int timeout)
        {
            var lDeadline = DateTime.UtcNow.AddMilliseconds(timeout);
            while (!DeviceLocation.HasFix)
            {
                if (DateTime.UtcNow >= lDeadline)
                    throw new TimeoutException("No GPS fix");
                await Task.Delay(50);
            }
            return new Position { Latitude = DeviceLocation.Latitude, Longitude = DeviceLocation.Longitude };
        }
    }
}
