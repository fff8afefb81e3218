/*
 * A property bag for a driver's login answer with no behavior: nothing checks or relates its
 * values. Members never assigned keep their defaults of null, false or zero, so TPFeesList in
 * particular is null rather than empty until someone sets it.
 */
using System.Collections.Generic;
using MobileTransWebAPI.Controllers;

namespace MobileTransWebAPI.Models
{
    /// <summary>
    /// The service's answer to Login and UpdateWorkCity.
    /// </summary>
    public class DriverLoginResult
    {
        public string ErrorMsg { get; set; }
        public long AffiliateID { get; set; }
        public long AffiliateDriverID { get; set; }
        public string AffiliateName { get; set; }
        public string VehicleNo { get; set; }
        public bool DispatchAvailable { get; set; }
        public string TaxiPayPin { get; set; }
        public string DriverName { get; set; }
        public long DriverID { get; set; }
        public string TaxiPayCell { get; set; }
        public bool Active { get; set; }
        public decimal ChargeMaxAmount { get; set; }
        public decimal ChargeMaxSwipeAmount { get; set; }
        public decimal StartingFare { get; set; }
        public string AdminCode { get; set; }
        /// <summary>
        /// FeeTier comes from the MobileTransWebAPI.Controllers namespace imported above. Readers
        /// should check the list for null before they walk it.
        /// </summary>
        public List<FeeTier> TPFeesList { get; set; }
        public bool ChargeKioskSlip { get; set; }
        public bool HasBankInfo { get; set; }
        public bool StoreForward { get; set; }
        public bool FraudSuspected { get; set; }
        public string DeviceID { get; set; }
        public bool HasPayCard { get; set; }
        public bool AskWorkingCity { get; set; }
        public decimal SelfRedemptionFee { get; set; }
        public bool SelfRedemption { get; set; }
        public bool FundPayCardDelayed { get; set; }
        public int FundPayCardDelayedMinusHours { get; set; }
        public decimal SignatureRequiredAmt { get; set; }
        /// <summary>
        /// Both versions are doubles, so each holds a single number such as 2.5 and not a dotted
        /// version with several parts.
        /// </summary>
        public double AndroidAppVersion { get; set; }
        public double MinAppVersion { get; set; }
        public int UpdateDriverProfileTimer { get; set; }
    }
}
