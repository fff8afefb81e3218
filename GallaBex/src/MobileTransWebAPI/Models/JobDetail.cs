/*
 * Plain data holder for one job, with text fields for job identity, passenger and addresses and
 * decimal charge amounts; no totals are computed here.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using LanvoDex;

namespace MobileTransWebAPI.Models
{
    public class JobDetail { 
        public String JobNo { get; set; }
        /// <summary>
        /// Kept as a string, so no date parsing or validation happens in this class.
        /// </summary>
        public String PickUpDate { get; set; }
        public String PassengerName { get; set; }
        public String PickUpAddress { get; set; }
        public String DropOffAddress { get; set; }
        public decimal Fare { get; set; }
        public decimal Coupon { get; set; }
        public decimal Parking { get; set; }
        public decimal Tolls { get; set; }
        public decimal WaitTime { get; set; }
        public decimal Stops { get; set; }
        public decimal Extra { get; set; }
    }
}
