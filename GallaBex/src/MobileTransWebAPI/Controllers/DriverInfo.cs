using System;
using System.Collections.Generic;

namespace MobileTransWebAPI.Controllers
{
    /// <summary>
    /// The logged-in driver as the service describes him; saved on the device between starts.
    /// </summary>
    public class DriverInfo
    {
        public long DriverID { get; set; }
        public long AffiliateID { get; set; }
        public long AffiliateDriverID { get; set; }
        public string AffiliateName { get; set; }
        public string DriverName { get; set; }
        public string Cell { get; set; }
        public string VehicleNo { get; set; }
        public string TaxiPayPin { get; set; }
        public string AdminCode { get; set; }
        public string DeviceID { get; set; }
        public string AppName { get; set; }
        public string CompanyCity { get; set; }
        public bool Active { get; set; }
        public bool LoginFailed { get; set; } = true;
        public bool FraudSuspected { get; set; }
        public bool AskWorkingCity { get; set; }
        public bool DispatchAvailable { get; set; }
        public bool ChargeKioskSlip { get; set; }
        public bool HasBankInfo { get; set; }
        public bool HasPayCard { get; set; }
        public bool StoreForward { get; set; }
        public bool SelfRedemption { get; set; }
        public decimal SelfRedemptionFee { get; set; }
        public bool FundPayCardDelayed { get; set; }
        public int FundPayCardDelayedMinusHours { get; set; }
        public decimal ChargeMaxAmount { get; set; }
        public decimal ChargeMaxSwipeAmount { get; set; }
        public decimal StartingFare { get; set; }
        public decimal SignatureRequiredAmt { get; set; }
        public decimal PassengerVerificationAmt { get; set; }
        public double AndroidAppVersion { get; set; }
        public double MinAppVersion { get; set; }
        public int UpdateDriverProfileTimer { get; set; }
        public List<FeeTier> TPFeesList { get; set; } = new List<FeeTier>();

        /// <summary>
        /// A taxi affiliate's cars carry a medallion number instead of a vehicle number.
        /// </summary>
        public bool IsTaxi()
        {
            return (AffiliateName ?? "").IndexOf("taxi", StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }

    /// <summary>
    /// One tier of the driver's service fee list: a charge up to MaxAmount pays Fee.
    /// </summary>
    public class FeeTier
    {
        public decimal MaxAmount { get; set; }
        public decimal Fee { get; set; }
    }
}
