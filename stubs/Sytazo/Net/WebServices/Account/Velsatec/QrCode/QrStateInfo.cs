// Stand-in for Sytazo.Net.WebServices.Account.Velsatec.QrCode: a state change of one login QR code.
namespace Sytazo.Net.WebServices.Account.Velsatec.QrCode
{
    public class QrStateInfo
    {
        public string? BarCode { get; set; }

        public QrState State { get; set; }
    }
}
