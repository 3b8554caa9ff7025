// Stand-in for Sytazo.Net.WebServices.Account.Velsatec.QrCode: the states of a login QR code.
namespace Sytazo.Net.WebServices.Account.Velsatec.QrCode
{
    public enum QrState
    {
        Waiting,
        Success,
        Expired,
        Error,
        Bind,
        NetworkError,
        StateChange,
    }
}
