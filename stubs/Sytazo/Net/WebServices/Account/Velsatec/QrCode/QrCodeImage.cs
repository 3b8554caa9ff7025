// Stand-in for Sytazo.Net.WebServices.Account.Velsatec.QrCode: a login QR code saved as a picture.
namespace Sytazo.Net.WebServices.Account.Velsatec.QrCode
{
    public class QrCodeImage
    {
        public string? BarCode { get; set; }

        public string? FilePath { get; set; }
    }
}
