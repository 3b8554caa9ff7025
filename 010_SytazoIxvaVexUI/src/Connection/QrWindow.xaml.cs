using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows;

namespace Sytazo.IxvaVex.UI.Connection
{
	/// <summary>
	/// Shows the pairing QR code over the whole of the given monitor.
	/// </summary>
	public partial class QrWindow : Window
	{
		public QrWindow(ImageSource qrCode, Monitor monitor)
		{
			InitializeComponent();
			QrImage.Source = qrCode;
			// Placed on the monitor first, so that maximizing fills that monitor.
			Left = monitor.PixelBounds.Left / monitor.Dpi.FactorX;
			Top = monitor.PixelBounds.Top / monitor.Dpi.FactorY;
			Width = monitor.PixelBounds.Width / monitor.Dpi.FactorX;
			Height = monitor.PixelBounds.Height / monitor.Dpi.FactorY;
			Loaded += (s, e) => WindowState = WindowState.Maximized;
		}

		private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			Close();
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}
	}
}
