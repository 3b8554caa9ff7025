// Stand-in for Sytazo.Net.WebServices.Account.Velsatec.QrCode: the account sign-in service's QR
// code login. The account cloud is not rebuilt: it saves a QR picture for a new bar code and
// reports the code's states (Waiting, then Expired once its lifetime ends); no app can scan it,
// so it signs nobody in.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QRCoder;

namespace Sytazo.Net.WebServices.Account.Velsatec.QrCode
{
    public class QrCodeLoginService
    {
        private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(2);

        public event EventHandler<QrStateInfo>? QrCodeStateChanged;

        public async Task<QrCodeImage?> GetQrCodePictureAsync(string appCode)
        {
            var barCode = Guid.NewGuid().ToString("N");
            using var generator = new QRCodeGenerator();
            using var data = generator.CreateQrCode($"{appCode}:{barCode}", QRCodeGenerator.ECCLevel.M);
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Sytazo", "LoginQrCodes")).FullName;
            var filePath = Path.Combine(folder, barCode + ".png");
            await File.WriteAllBytesAsync(filePath, new PngByteQRCode(data).GetGraphic(10)).ConfigureAwait(false);
            return new QrCodeImage { BarCode = barCode, FilePath = filePath };
        }

        /// <summary>
        /// Reports Waiting, then Expired when the code's lifetime ends, unless the wait is cancelled first.
        /// </summary>
        public void WaitingLogin(string barCode, CancellationTokenSource cancellationTokenSource, ManualResetEvent manualResetEvent)
        {
            var cancellationToken = cancellationTokenSource.Token;
            _ = Task.Run(async () =>
            {
                QrCodeStateChanged?.Invoke(this, new QrStateInfo { BarCode = barCode, State = QrState.Waiting });
                try
                {
                    await Task.Delay(CodeLifetime, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                QrCodeStateChanged?.Invoke(this, new QrStateInfo { BarCode = barCode, State = QrState.Expired });
            });
        }
    }
}
