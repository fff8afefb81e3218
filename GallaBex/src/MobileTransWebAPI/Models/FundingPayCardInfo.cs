namespace MobileTransWebAPI.Models
{
    /// <summary>
    /// The service's answer to GetFundingInfo(Delayed): what can be paid to the driver's pay card.
    /// </summary>
    public class FundingPayCardInfo
    {
        public string ErrorMessage { get; set; }
        public bool DelayedFunding { get; set; }
        public int VouchersAvailableForPayment { get; set; }
        public decimal TotalVoucherPayout { get; set; }
        public int PayCardLoadsAvailable { get; set; }
        public decimal FundingAcctAmt { get; set; }
        public decimal DisplayFundingMsgAt { get; set; }
    }
}
