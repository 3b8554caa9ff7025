/*
 * Keeps at most one ConnectionWindow and runs its show, close and minimize requests on the
 * application dispatcher. The window's Closed and StateChanged events raise
 * IsConnectionWindowShowingChanged, and Closed also clears the stored window so the next show
 * creates a new one.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.UI.Connection;

namespace Sytazo.IxvaVex.UI
{
	internal class ConnectionWindowManager : IConnectionWindowManager
	{
		private ConnectionWindow? _connectionWindow;

		public event EventHandler? IsConnectionWindowShowingChanged;

		public async Task<bool> ShowConnectionWindow()
		{
			// Each request runs on the dispatcher, so the field is read and written only on the UI
			// thread.
			return await Application.Current.Dispatcher.InvokeAsync(() =>
			{
				if (_connectionWindow is null)
				{
					_connectionWindow = new ConnectionWindow();
					_connectionWindow.Closed += ConnectionWindow_Closed;
					_connectionWindow.StateChanged += ConnectionWindowOnStateChanged;
					_connectionWindow.Show();
					IsConnectionWindowShowingChanged?.Invoke(this, EventArgs.Empty);
					return true;
				}
				else if (_connectionWindow.WindowState != WindowState.Normal)
				{
					_connectionWindow.WindowState = WindowState.Normal;
					return true;
				}

				return false;
			});
		}

		public async Task<bool> CloseConnectionWindow()
		{
			return await Application.Current.Dispatcher.InvokeAsync(() =>
			{
				if (_connectionWindow is not null)
				{
					_connectionWindow.Close();
					return true;
				}

				return false;
			});
		}

		public async Task<bool> MinimizeConnectionWindow()
		{
			return await Application.Current.Dispatcher.InvokeAsync(() =>
			{
				if (_connectionWindow is not null)
				{
					// Owned windows such as the QR, about or feedback windows are closed before
					// minimizing.
					foreach (Window? window in _connectionWindow.OwnedWindows)
					{
						window.Close();
					}

					_connectionWindow.WindowState = WindowState.Minimized;
					return true;
				}

				return false;
			});
		}

		/// <summary>
		/// This is true only when a window exists and its state is Normal, so a minimized window
		/// counts as not showing.
		/// </summary>
		public bool IsConnectionWindowShowing => _connectionWindow is {WindowState: WindowState.Normal};

		private void ConnectionWindow_Closed(object? sender, EventArgs e)
		{
			// The identity check ignores events from any window other than the stored one.
			// Unsubscribing before clearing the field lets a later show attach cleanly.
			if (sender is ConnectionWindow window && _connectionWindow is not null && _connectionWindow == window)
			{
				_connectionWindow.Closed -= ConnectionWindow_Closed;
				_connectionWindow.StateChanged -= ConnectionWindowOnStateChanged;
				_connectionWindow = null;
				IsConnectionWindowShowingChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		private void ConnectionWindowOnStateChanged(object? sender, EventArgs e)
		{
			if (sender is ConnectionWindow window && _connectionWindow is not null && _connectionWindow == window)
			{
				IsConnectionWindowShowingChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
