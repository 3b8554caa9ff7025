using System;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.WebServices.Account.Velsatec.QrCode;
using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.Foundation.Login
{
    /// <summary>
    /// The account of the program. Signing in (SSO and QR code) needs the account cloud, which is
    /// not part of this code, so no one is ever signed in.
    /// </summary>
    internal class AccountService : IAccountService
    {
        public bool IsAuth => !string.IsNullOrEmpty(Token);

        public string Token { get; private set; } = string.Empty;

        public string UserId { get; private set; } = string.Empty;

        public event EventHandler<QrStateInfo>? QrCodeStateChanged;

        public Task AutoLoginBySsoAsync() => Task.CompletedTask;

        public void Logout()
        {
            Token = string.Empty;
            UserId = string.Empty;
        }

        public Task<QrCodeImage?> GetQrCodePictureAsync(string appCode) => Task.FromResult<QrCodeImage?>(null);

        public void WaitingLogin(string barCode, CancellationTokenSource cancellationTokenSource, ManualResetEvent manualResetEvent)
            => QrCodeStateChanged?.Invoke(this, new QrStateInfo { BarCode = barCode, State = QrState.Error });
    }
}
