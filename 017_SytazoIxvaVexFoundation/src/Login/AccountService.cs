using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.WebServices.Account.Velsatec.QrCode;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation.Login.LoginBySso;
using Sytazo.IxvaVex.Foundation.Login.LoginModel;

namespace Sytazo.IxvaVex.Foundation.Login
{
    /// <summary>
    /// The account of the program: signed in from the newest SSO account registered on this PC (the
    /// teacher tablet registers them), or through the account service's QR code login.
    /// </summary>
    internal class AccountService : IAccountService
    {
        private readonly AccountSsoService _accountSsoService = new();
        private readonly QrCodeLoginService _qrCodeLoginService = new();

        public bool IsAuth => !string.IsNullOrEmpty(Token);

        public string Token { get; private set; } = string.Empty;

        public string UserId { get; private set; } = string.Empty;

        public event EventHandler<QrStateInfo>? QrCodeStateChanged
        {
            add => _qrCodeLoginService.QrCodeStateChanged += value;
            remove => _qrCodeLoginService.QrCodeStateChanged -= value;
        }

        public async Task AutoLoginBySsoAsync()
        {
            var users = await _accountSsoService.GetUsersAsync(SsoLoginType.Local).ConfigureAwait(false);
            if (users.UsersData?.OrderByDescending(x => x.TimeStamp).FirstOrDefault() is { } user)
            {
                Token = user.Token;
                UserId = user.UserId;
            }
        }

        public void Logout()
        {
            Token = string.Empty;
            UserId = string.Empty;
        }

        public Task<QrCodeImage?> GetQrCodePictureAsync(string appCode) => _qrCodeLoginService.GetQrCodePictureAsync(appCode);

        public void WaitingLogin(string barCode, CancellationTokenSource cancellationTokenSource, ManualResetEvent manualResetEvent)
            => _qrCodeLoginService.WaitingLogin(barCode, cancellationTokenSource, manualResetEvent);
    }
}
