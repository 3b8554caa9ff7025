/*
 * Drives the QR code login view: it fetches a QR image from the account service, shows it, and
 * starts a background wait for that code to be scanned. The account service reports progress
 * through QrCodeStateChanged, and the handler turns each report into a QrCodeStatus value or
 * raises Logined. Events are matched against the bar code of the most recent image, so a reload
 * switches which code is tracked. Dispose unsubscribes and cancels any wait still running.
 */
using Sytazo.IO;
using Sytazo.Net.WebServices.Account.Velsatec.QrCode;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.PptAssistant.Annotations;
using System;
using System.ComponentModel;
using System.Windows.Media;

using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace Sytazo.IxvaVex.PptAssistant;

public class LoginWindowViewModel : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Taken from SIA.Account when the instance is created, so this view model keeps using that
    /// service even if SIA.Account is later replaced.
    /// </summary>
    private readonly IAccountService _accountService = SIA.Account;

    private ImageSource _qrCodeImage;

    private QrCodeStatus _qrCodeStatus;
    private ManualResetEvent _manualResetEvent;
    private CancellationTokenSource _cancellationTokenSource;

    public event EventHandler Logined;

    /// <summary>
    /// Holds the bar code of the image currently shown; the state handler uses it to filter out
    /// reports about any other code.
    /// </summary>
    private string _lastBarCode = string.Empty;

    public LoginWindowViewModel()
    {
        _accountService.QrCodeStateChanged += AccountServiceOnQrCodeStateChanged;
    }

    private void AccountServiceOnQrCodeStateChanged(object sender, QrStateInfo info)
    {
        // Reports for a code that is no longer shown, for example the code from before a reload,
        // are dropped here.
        if (info.BarCode != _lastBarCode)
        {
            return;
        }

        switch (info.State)
        {
            case QrState.Success:
                QrCodeStatus = QrCodeStatus.QrCodeScanned;
                break;

            case QrState.Expired:
            case QrState.Error:
                QrCodeStatus = QrCodeStatus.QrCodeError;
                break;

            case QrState.Bind:
                QrCodeStatus = QrCodeStatus.LoginFailed;
                break;

            case QrState.NetworkError:
                QrCodeStatus = QrCodeStatus.NetworkError;
                break;
            // A state change ends the flow by raising Logined instead of setting a status; other
            // QR states not listed below leave the status unchanged.
            case QrState.StateChange:
                Logined?.Invoke(this, EventArgs.Empty);
                break;

            default:
                break;
        }
    }

    public async Task LoadQrCodeAsync()
    {
        // Set before the await, so the view shows the loading state while the image is fetched.
        QrCodeStatus = QrCodeStatus.LoadingQrCode;

        try
        {
            var qrCodeImageObject = await _accountService.GetQrCodePictureAsync("VelsatecLauncher");
            // A missing result, a blank path or a file that does not exist all skip the success
            // branch and end at the error status below.
            if (!string.IsNullOrWhiteSpace(qrCodeImageObject?.FilePath))
            {
                if (System.IO.File.Exists(qrCodeImageObject?.FilePath))
                {
                    QrCodeImage = new BitmapImage(new Uri(qrCodeImageObject.FilePath, UriKind.Absolute));
                    QrCodeStatus = QrCodeStatus.QrCode;

                    // Any earlier wait is cancelled and released before a new one starts, so only
                    // one wait is running at a time.
                    if (_cancellationTokenSource != null)
                    {
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = null;
                    }

                    if (_manualResetEvent != null)
                    {
                        _manualResetEvent.Dispose();
                        _manualResetEvent = null;
                    }

                    // The event is created already signalled; WaitingLogin receives it together
                    // with the new cancellation source.
                    _manualResetEvent = new ManualResetEvent(true);
                    _cancellationTokenSource = new CancellationTokenSource();

                    // Stored before WaitingLogin starts, so state reports for the new code already
                    // pass the filter in the handler.
                    _lastBarCode = qrCodeImageObject.BarCode;
                    _accountService.WaitingLogin(qrCodeImageObject.BarCode, _cancellationTokenSource, _manualResetEvent);

                    // This return is the only way to skip the error status; every failure,
                    // including a thrown exception, reaches it.
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("LoadQrCodeAsync failed", ex);
        }

        QrCodeStatus = QrCodeStatus.QrCodeError;
    }

    public void Dispose()
    {
        // Unsubscribing first stops state reports from reaching this instance while its wait
        // objects are being released.
        _accountService.QrCodeStateChanged -= AccountServiceOnQrCodeStateChanged;

        if (_cancellationTokenSource != null)
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = null;
        }

        if (_manualResetEvent != null)
        {
            _manualResetEvent.Dispose();
            _manualResetEvent = null;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public ImageSource QrCodeImage
    {
        get => _qrCodeImage;
        set
        {
            _qrCodeImage = value;
            OnPropertyChanged(nameof(QrCodeImage));
        }
    }

    public QrCodeStatus QrCodeStatus
    {
        get => _qrCodeStatus;
        set
        {
            _qrCodeStatus = value;
            OnPropertyChanged(nameof(QrCodeStatus));
        }
    }
}
