/*
 * A plain data carrier with no logic: each property is set on its own, so nothing ties Approved to
 * ErrorMsg or checks the amounts, and unset members stay false, zero or null.
 */
namespace MobileTransWebAPI.Models
{
    /// <summary>
    /// The service's answer to a charge.
    /// </summary>
    public class ChargeResult
    {
        public bool Approved { get; set; }
        public string ErrorMsg { get; set; }
        public string VoucherNo { get; set; }
        public string AuthCode { get; set; }
        public bool IsTestCard { get; set; }
        public bool StoreForward { get; set; }
        public decimal Fare { get; set; }
        public decimal Tolls { get; set; }
        public decimal TPFee { get; set; }
        public decimal Tip { get; set; }
        public string SendReceiptToPhone { get; set; }
        public string SendReceiptToEMail { get; set; }
    }
}
