using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    /// <summary>
    /// Asks the user to sign in by scanning a QR code with the phone app; closes once signed in.
    /// </summary>
    public class LoginWindow : Window
    {
        private readonly LoginWindowViewModel _viewModel = new LoginWindowViewModel();
        private readonly Image _qrCodeImage = new Image { Width = 240, Height = 240, Margin = new Thickness(24) };
        private readonly TextBlock _statusTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 0, 0, 24) };

        public LoginWindow()
        {
            Title = "登录";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            Background = Brushes.White;
            var panel = new StackPanel();
            panel.Children.Add(_qrCodeImage);
            panel.Children.Add(_statusTextBlock);
            Content = panel;

            _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            _viewModel.Logined += (_, _) => Dispatcher.InvokeAsync(Close);
            Loaded += async (_, _) => await _viewModel.LoadQrCodeAsync();
            Closed += (_, _) =>
            {
                _viewModel.PropertyChanged -= ViewModelOnPropertyChanged;
                _viewModel.Dispose();
            };
        }

        /// <summary>
        /// Shows the window; completes when it closes, signed in or not.
        /// </summary>
        public Task ShowDialogAsync()
        {
            var closed = new TaskCompletionSource();
            Closed += (_, _) => closed.TrySetResult();
            Show();
            return closed.Task;
        }

        private void ViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                _qrCodeImage.Source = _viewModel.QrCodeImage;
                _statusTextBlock.Text = _viewModel.QrCodeStatus switch
                {
                    QrCodeStatus.LoadingQrCode => "二维码加载中…",
                    QrCodeStatus.QrCode => "请使用手机扫码登录",
                    QrCodeStatus.QrCodeScanned => "扫码成功，请在手机上确认",
                    QrCodeStatus.LoginFailed => "登录失败",
                    QrCodeStatus.NetworkError => "网络异常",
                    QrCodeStatus.QrCodeError => "二维码已失效，请重新打开",
                    _ => string.Empty,
                };
            });
        }
    }
}
