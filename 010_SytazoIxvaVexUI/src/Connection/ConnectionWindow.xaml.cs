/*
 * Shows connection state for clients of type Collection: it keeps a list of them, asks the
 * connection info provider for fresh data, and fills the view model with network flags, Wi-Fi
 * credentials and a QR code. Client, network and connection info subscriptions are added on Loaded
 * and removed on Unloaded. Every handler hops to a dispatcher before touching the list or the view
 * model. UpdateView sets the client state, then marks the view as preparing and requests
 * connection info, and the ConnectionInfoUpdated handler ends the preparing state. Buttons report
 * an event and then open owned windows, minimize, close or disconnect.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Composition;
using Sytazo.NorvavanNote.Utils;
using Sytazo.Hotspot.Netcom;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.UI.About;
using Sytazo.IxvaVex.UI.Controls;
using Sytazo.IxvaVex.UI.Feedback;
using Sytazo.IxvaVex.Utils.Network;
using Sytazo.Windows;
using Sytazo.Windows.Localization;

namespace Sytazo.IxvaVex.UI.Connection
{
	/// <summary>
	/// ConnectionWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ConnectionWindow : Window
	{
		/// <summary>
		/// Holds only clients of type Collection; it is replaced on Loaded and kept current by
		/// ClientChanged, always on the window's dispatcher.
		/// </summary>
		private List<IClient> _clients = new List<IClient>();

		private ConnectionWindowViewModel ViewModel { get; }

		public ConnectionWindow()
		{
			InitializeComponent();

			ViewModel = Container.Current.Get<ConnectionWindowViewModel>();
			// The empty QR code stays until the first ConnectionInfoUpdated supplies a real one.
			ViewModel.QrCode = ConnectionQrCodeGenerator.GetEmptyQrCode();
			// The about button binds to the update view model instead of the window's own view
			// model.
			AboutButton.DataContext = Container.Current.Get<Foundation.Update.IUpdateViewModel>();
			DataContext = ViewModel;

			Loaded += ConnectionWindow_Loaded;
			Unloaded += ConnectionWindow_Unloaded;
			var pptServiceStatusMonitor = Container.Current.Get<IPptServiceStatusMonitor>();
			pptServiceStatusMonitor.PptServiceStatusChanged += StatusMonitorOnPptServiceStatusChanged;
			// This sets the initial visibility; later changes come through
			// PptServiceStatusChanged.
			PptControlGrid.Visibility = pptServiceStatusMonitor.IsPptServiceCanRun ? Visibility.Visible : Visibility.Collapsed;
		}

		private void StatusMonitorOnPptServiceStatusChanged(object sender, EventArgs e)
		{
			// The status event may arrive off the UI thread, so the monitor is read again on the
			// dispatcher instead of relying on the event data.
			Application.Current.Dispatcher.InvokeAsync(() =>
			{
				PptControlGrid.Visibility = Container.Current.Get<IPptServiceStatusMonitor>().IsPptServiceCanRun ? Visibility.Visible : Visibility.Collapsed;
			});
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			// Scaling runs once the window source exists and before the base handler runs.
			Helpers.WindowHelper.ScaleWindowByScreenResolution(this, RootScaleTransform);
			base.OnSourceInitialized(e);
		}

		private void ConnectionWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Container.Current.Get<IClientManager>().ClientChanged += ClientManager_ClientChanged;
			NetworkMonitoring.NetworkInfoChanged += NetworkMonitoring_NetworkInfoChanged;

			// 加载已经添加的设备列表
			_clients = Container.Current.Get<IClientManager>().GetClients().Where(x => x.Type == ClientType.Collection).ToList();

			// This is subscribed before UpdateView because UpdateView calls UpdateConnectionInfo
			// and the result arrives through this event.
			Container.Current.Get<IConnectionInfoProvider>().ConnectionInfoUpdated += ConnectionWindow_ConnectionInfoUpdated;
			UpdateView();
		}

		private void ConnectionWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			Container.Current.Get<IClientManager>().ClientChanged -= ClientManager_ClientChanged;
			NetworkMonitoring.NetworkInfoChanged -= NetworkMonitoring_NetworkInfoChanged;
			Container.Current.Get<IConnectionInfoProvider>().ConnectionInfoUpdated -= ConnectionWindow_ConnectionInfoUpdated;
		}

		private void ClientManager_ClientChanged(object sender, ClientChangedEventArgs e)
		{
			// The work is queued on the window's dispatcher so that _clients and the view model
			// change only on the UI thread.
			Dispatcher.InvokeAsync(() =>
			{
				// One refresh runs per event however many clients change; for example, two added
				// Collection clients plus one of another type give two adds and a single
				// UpdateView.
				var invalidate = false;

				// 处理已添加的设备
				foreach (var client in e.AddedClients)
				{
					// 仅处理展台的连接
					if (client.Type == ClientType.Collection)
					{
						SIA.Collection.ReportEvent("Connect_Connected");

						_clients.Add(client);
						invalidate = true;
					}
				}

				// 处理已移除的设备
				foreach (var client in e.RemovedClients)
				{
					// 仅处理展台的连接
					if (client.Type == ClientType.Collection)
					{
						// Remove drops the first equal entry and does nothing if the client is
						// absent.
						_clients.Remove(client);
						invalidate = true;
					}
				}

				// 如果连接设备发生了改变，则进行更新
				if (invalidate)
				{
					OnClientChanged();
				}
			});
		}

		private void OnClientChanged()
		{
			UpdateView();
		}

		private void NetworkMonitoring_NetworkInfoChanged(object sender, NetworkInfoEventArgs e)
		{
			Dispatcher.InvokeAsync(() =>
			{
				// 此处仅处理忽然没有连接时的情况
				if (!_clients.Any())
				{
					// While clients are connected, network changes leave the view as it is; with
					// none, the refresh requests connection info for the new network.
					UpdateView();
				}
			});
		}

		private void ConnectionWindow_ConnectionInfoUpdated(object sender, ConnectionInfo e)
		{
			// 二维码生成比较耗时，不要阻塞当前线程
			Application.Current.Dispatcher.InvokeAsync(() =>
			{
				// HasWifi depends only on whether Wi-Fi info exists, and null SSID or password
				// become empty strings so the bindings never see null.
				ViewModel.HasHotSpot = e.HasHotSpot;
				ViewModel.IsPreferHotSpot = e.IsPreferHotSpot;
				ViewModel.HasLocalNetwork = e.HasLocalNetwork;
				ViewModel.HasWifi = e.WifiNetworkInfo != null;
				ViewModel.SSID = e.Ssid ?? string.Empty;
				ViewModel.Pass = e.Pass ?? string.Empty;
				ViewModel.QrCode = ConnectionQrCodeGenerator.GetQrCode(e.QrCodeString);
				// This ends the preparing state that UpdateConnectionView set.
				ViewModel.IsPreparing = false;
			});
		}

		private void UpdateView()
		{
			if (_clients.Any())
			{
				ViewModel.HasClient = true;
				UpdateClientView();
			}
			else
			{
				ViewModel.HasClient = false;
			}

			// Connection info is requested on every refresh, whether or not clients are connected.
			UpdateConnectionView();
		}

		private void UpdateConnectionView()
		{
			// IsPreparing stays true until the provider raises ConnectionInfoUpdated.
			ViewModel.IsPreparing = true;
			Container.Current.Get<IConnectionInfoProvider>().UpdateConnectionInfo();
		}

		private void UpdateClientView()
		{
			// Grouping by ID counts distinct devices; for example, clients with IDs A, A and B
			// give a count of 2 and a name of "2" followed by the localized suffix.
			var groupByIdGroup = _clients.GroupBy(x => x.ID);

			int count = groupByIdGroup.Count();

			if (count == 1)
			{
				// With one device, the first client's name is shown, or an empty string if it is
				// null.
				ViewModel.ClientName = groupByIdGroup.FirstOrDefault()?.FirstOrDefault()?.Name ?? string.Empty;
			}
			else
			{
				ViewModel.ClientName = count + Lang.Get("Lang.ConnectionWindow.Devices");
				SIA.Collection.ReportEvent("Connect_Multiplayer");
			}
		}

		/// <summary>
		/// For a mobile hotspot adapter, it opens communication through NetcomHelper and reads the
		/// network name and password; otherwise it reads the WLAN info for the adapter's GUID. It
		/// returns (null, null) when communication cannot start, and either element may still be
		/// null.
		/// </summary>
		private static async Task<(string ssid, string pass)> GetWifiInfo(NetworkInfo wifiInfo)
		{
			// 移动投屏
			if (wifiInfo.NetworkType.HasFlag(NetworkType.MobileHotspot))
			{
				NetcomHelper netcomHelper = new NetcomHelper();

				var connect = await netcomHelper.StartCommunication();
				NetcomInfo netcomWifiInfo = null;

				if (connect)
				{
					netcomWifiInfo = await netcomHelper.FetchNetcomWifiInfo();
					connect = true;
				}

				if (connect)
				{
					return (netcomWifiInfo?.NetworkName, netcomWifiInfo?.Password);
				}
			}
			else
			{
				var wifi = WlanUtility.GetCurrentWlanInfo(wifiInfo.AdapterGuid);

				return (wifi?.SSID, wifi?.Password);
			}

			return (null, null);
		}

		private void AboutButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_About");
			var aboutWindow = new AboutWindow
			{
				Owner = this
			};
			aboutWindow.ShowDialog();
		}

		private void FeedbackButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_Feedback_click");
			var feedbackWindow = new FeedbackWindow
			{
				Owner = this
			};
			feedbackWindow.ShowDialog();
		}

		private void MinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_Minimize");
			WindowState = WindowState.Minimized;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_Close");
			Close();
		}

		/// <summary>
		/// Marking the mouse-down as handled on an already checked radio button keeps a repeat
		/// click from raising Click, so the preference is not set again and the view is not
		/// refreshed.
		/// </summary>
		private void NetworkPreferencesRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is RadioButton radioButton)
			{
				if (radioButton.IsChecked == true)
				{
					e.Handled = true;
				}
			}
		}

		private void NetworkPreferencesRadioButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_Network_Change");

			if (sender == LocalNetworkRadioButton)
			{
				// Any sender other than the two radio buttons leaves the preference unchanged, but
				// the view is still refreshed.
				ViewModel.IsPreferHotSpot = false;
			}
			else if (sender == HotSpotRadioButton)
			{
				ViewModel.IsPreferHotSpot = true;
			}

			UpdateView();
		}

		/// <summary>
		/// This acts only when the click's source is a Border whose child is a disabled
		/// RadioButton. Exceptions are caught inside because the method is async void.
		/// </summary>
		private async void NetworkPreferencesRadioButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (e.Source is Border border &&
			    border.Child is RadioButton radioButton &&
			    !radioButton.IsEnabled)
			{
				// RadioButton禁用的情况下,点击触发ToolTip显示
				// 依据行为测试结果，推断为是WPF框架的行为。框架会在PopupControlService的BeginShowToolTip方法中检查其是否为IsEnabled == false。
				// 但测试过程中，UI线程也有一定概率显示出tip。
				// 理论上，由于ToolTip的打开延时超过鼠标按下、松开的间隔，即使触发也不会立即显示。
				// 但是实际上RadioButton并没有处理鼠标左键按下事件，也没有其他任何属性会影响Tip的显示时间。
				// 因而无法找到RadioButton是如何触发的ToolTip的显示。
				// 尝试过使用UI Automation Verify工具检查RadioButton的状态，无法得到IsEnabled为false以外的内容。
				// 在这里使用反射，代码行为表现与WPF内部行为一致。
				try
				{
					// Reflection reaches WPF's internal PopupControlService and uses its static
					// Current instance and its non-public BeginShowToolTip method.
					Type popupControlServiceType =
						typeof(FrameworkElement).Assembly.GetType("System.Windows.Controls.PopupControlService");
					var current = popupControlServiceType.GetProperty("Current", BindingFlags.NonPublic | BindingFlags.Static)
					                                     ?.GetValue(null);

					MethodInfo beginShowTooltipMethodInfo =
						popupControlServiceType.GetMethod("BeginShowToolTip",
						                                  BindingFlags.Instance | BindingFlags.NonPublic);

					// Yielding at Background priority lets queued input work finish before the
					// tooltip request.
					await Dispatcher.Yield(DispatcherPriority.Background);

					beginShowTooltipMethodInfo?.Invoke(current, new object[] { radioButton, -1 });
				}
				catch (Exception exception)
				{
					// Any failure, including a missing type or method, is only logged, and the
					// click otherwise has no effect.
					Log.Warn("[ConnectionWindow] Show popup by reflection failed", exception);
				}
			}
		}

		private void DisconnectButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_Disconnect");
			// ClientChanged handling is queued through InvokeAsync, so _clients is not modified
			// while this loop runs.
			foreach (var client in _clients)
			{
				client.Disconnect(DisconnectReason.Unknown);
			}
		}

		private void FullScreenButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_QRcode_Zoom_in");
			// The QR window gets the current image and this window's monitor. Unlike the other
			// windows, it is shown modeless.
			var qrWindow = new QrWindow(ViewModel.QrCode, this.GetMonitor())
			{
				Owner = this
			};
			qrWindow.Show();
		}

		private void TutorialButton_Click(object sender, RoutedEventArgs e)
		{
			SIA.Collection.ReportEvent("Connect_Guidance");
			var tutorialWindow = new TutorialWindow
			{
				Owner = this
			};

			tutorialWindow.ShowDialog();
		}
	}
}
