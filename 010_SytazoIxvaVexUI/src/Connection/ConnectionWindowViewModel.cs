/*
 * Holds bindable state for the connection window, with every setter going through
 * ViewModelBase.SetValue. IsPreparing and IsPreferHotSpot start true, the strings start empty, and
 * QrCode starts null until the window assigns it.
 */
using System.Windows.Media;
using Sytazo.Escort;

namespace Sytazo.IxvaVex.UI.Connection
{
	public class ConnectionWindowViewModel : ViewModelBase
	{
		private bool _hasClient;
		/// <summary>
		/// Starts true so the view reads as preparing before any connection info arrives.
		/// </summary>
		private bool _isPreparing = true;
		private bool _hasHotSpot;
		private bool _hasLocalNetwork;
		private bool _hasWifi;
		/// <summary>
		/// The hotspot is the default preference until connection info or a radio button click
		/// changes it.
		/// </summary>
		private bool _isPreferHotSpot = true;

		private string _ssid = string.Empty;
		private string _pass = string.Empty;
		private ImageSource _qrCode;
		private string _clientName = string.Empty;

		public bool HasClient
		{
			get => _hasClient;
			set => SetValue(ref _hasClient, value);
		}

		public bool IsPreparing
		{
			get => _isPreparing;
			set => SetValue(ref _isPreparing, value);
		}

		public bool HasHotSpot
		{
			get => _hasHotSpot;
			set => SetValue(ref _hasHotSpot, value);
		}

		public bool HasLocalNetwork
		{
			get => _hasLocalNetwork;
			set => SetValue(ref _hasLocalNetwork, value);
		}

		public bool HasWifi
		{
			get => _hasWifi;
			set => SetValue(ref _hasWifi, value);
		}

		public bool IsPreferHotSpot
		{
			get => _isPreferHotSpot;
			set => SetValue(ref _isPreferHotSpot, value);
		}

		public string SSID
		{
			get => _ssid;
			set => SetValue(ref _ssid, value);
		}

		public string Pass
		{
			get => _pass;
			set => SetValue(ref _pass, value);
		}

		public ImageSource QrCode
		{
			get => _qrCode;
			set => SetValue(ref _qrCode, value);
		}

		public string ClientName
		{
			get => _clientName;
			set => SetValue(ref _clientName, value);
		}
	}
}
