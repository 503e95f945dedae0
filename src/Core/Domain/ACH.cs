/*
 * Holds bank account name, number and routing number, plus a check image and signature as raw
 * bytes; the two byte properties hand back the stored arrays themselves, not copies.
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public class ACH
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string RoutingNumber { get; set; }
        private byte[] _imageOfCheck;
        public byte[] ImageOfCheck { get { return _imageOfCheck; } set { _imageOfCheck = value; } }
        private byte[] _signature;
        public byte[] Signature { get { return _signature; } set { _signature = value; } }
    }
}
