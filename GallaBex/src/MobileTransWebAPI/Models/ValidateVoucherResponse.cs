/*
 * Reply from ValidateVoucher; Valid decides whether the flow continues, and ErrorMsg is shown when
 * it does not.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using LanvoDex;

namespace MobileTransWebAPI.Models
{
    public class ValidateVoucherResponse
    {
        public String ErrorMsg { get; set; }
        public String VoucherNo { get; set; }
        public String TransNo { get; set; }
        public Boolean Valid { get; set; }
    }
}
