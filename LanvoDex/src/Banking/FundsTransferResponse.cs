using LanvoDex;

namespace LanvoDex.Banking
{
    /// <summary>
    /// A class to support banking transactions moving funds between cards
    /// </summary>
    public class FundsTransferResponse
    {
        //<Field 1 ? ReturnCode
        private string _ReturnCode;

        //<Field 2 ? ReturnMessage
        private string _ReturnMessage;

        //<Field 3 ? Card record number of card being transferred from
        private string _FromCardRecordNumber;

        //<Field 4 ? Card record number of card being transferred to
        private string _ToCardRecordNumber;

        //<Field 5 ? Not used
        private string _Unused1;

        //<Field 6 ? Not used
        private string _Unused2;

        //<Field 7 ? card balance of card being transferred from
        private string _FromCardBalance;

        //<Field 8 ? card balance of card being transferred to
        private string _ToCardBalance;

        //Getters and Setters
        public string ReturnCode { get => _ReturnCode; set => _ReturnCode = value; }
        /// <summary>
        /// All eight fields, including the balances and record numbers, are held as raw strings.
        /// Nothing here parses or checks them, so callers must convert and validate them.
        /// </summary>
        public string ReturnMessage { get => _ReturnMessage; set => _ReturnMessage = value; }
        public string FromCardRecordNumber { get => _FromCardRecordNumber; set => _FromCardRecordNumber = value; }
        public string ToCardRecordNumber { get => _ToCardRecordNumber; set => _ToCardRecordNumber = value; }
        /// <summary>
        /// These keep a place for fields 5 and 6, which this class gives no meaning.
        /// </summary>
        public string Unused1 { get => _Unused1; set => _Unused1 = value; }
        public string Unused2 { get => _Unused2; set => _Unused2 = value; }
        /// <summary>
        /// Balances are text, so no numeric format or currency is implied here.
        /// </summary>
        public string FromCardBalance { get => _FromCardBalance; set => _FromCardBalance = value; }
        public string ToCardBalance { get => _ToCardBalance; set => _ToCardBalance = value; }
    }
}
