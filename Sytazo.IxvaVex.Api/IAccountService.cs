using System;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.WebServices.Account.Velsatec.QrCode;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The signed-in account and the QR code login.
    /// </summary>
    public interface IAccountService
    {
        bool IsAuth { get; }

        string Token { get; }

        string UserId { get; }

        event EventHandler<QrStateInfo> QrCodeStateChanged;

        Task AutoLoginBySsoAsync();

        void Logout();

        Task<QrCodeImage?> GetQrCodePictureAsync(string appCode);

        void WaitingLogin(string barCode, CancellationTokenSource cancellationTokenSource, ManualResetEvent manualResetEvent);
    }
}
