namespace MobileTransWebAPI.Models
{
    /// <summary>
    /// Where the ride ended, sent with the charge.
    /// </summary>
    public class GPSInfo
    {
        public string GpsTime { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public string Method { get; set; }
        public string Address { get; set; }
    }
}
