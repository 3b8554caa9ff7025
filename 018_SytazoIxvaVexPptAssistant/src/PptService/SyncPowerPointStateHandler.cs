/*
 * Polls the running slide show about every 300 ms and copies whether it has reached its end into
 * MainViewModel.IsEndPage. The one-shot timer's Elapsed callback hops to the WPF dispatcher and
 * runs UpdatePowerPointState there. It restarts the timer only after that work finishes and only
 * while IsEnabled is true, so ticks never overlap. Polling does nothing while the main window's
 * InnerBoard is visible.
 */
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Timers;
using Timer = System.Timers.Timer;
using Window = System.Windows.Window;
using Application = System.Windows.Application;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.PptAssistant.UI;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    class SyncPowerPointStateHandler : IDisposable
    {
        private const int SyncPowerPointStateInterval = 300;
        private bool _isEnabled;
        private readonly Timer _syncPowerPointStateTimer;
        private readonly ILogTracer _log;
        private readonly MainWindow _window;
        private readonly MainViewModel _viewModel;
        private readonly Func<SlideShowWindow> _getSlideShowWindowFunc;

        public SyncPowerPointStateHandler(ILogTracer log, MainWindow window, MainViewModel viewModel, Func<SlideShowWindow> getSlideShowWindowFunc)
        {
            _log = log;
            _window = window;
            _viewModel = viewModel;
            _getSlideShowWindowFunc = getSlideShowWindowFunc;
            // AutoReset is false, so each tick is a single shot; the callback restarts the timer,
            // which makes the 300 ms count from the end of each update rather than its start.
            _syncPowerPointStateTimer = new Timer(SyncPowerPointStateInterval) {AutoReset = false};
            _syncPowerPointStateTimer.Elapsed += SyncPowerPointStateTimerOnElapsed;
        }

        /// <summary>
        /// 同步PPT的状态到主窗口（如果开启）
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                // Enabling starts the timer and disabling stops it; a callback already queued on
                // the dispatcher still checks IsEnabled and returns.
                _syncPowerPointStateTimer.Enabled = value;
            }
        }

        /// <summary>
        /// 是否处于同步PPT模式，如果为<c>false</c>则状态来自主窗口
        /// </summary>
        public bool IsSyncPowerPointMode => !_window.InnerBoard.IsVisible;

        private void SyncPowerPointStateTimerOnElapsed(object? sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the COM and
            // view-model work is queued to the UI dispatcher; if Application.Current is null,
            // nothing runs and the timer is not restarted, which ends the polling.
            Application.Current?.Dispatcher.InvokeAsync(() =>
            {
                if (!IsEnabled)
                {
                    return;
                }

                try
                {
                    SyntacticSugar.IgnoreException(_log, UpdatePowerPointState, null, nameof(SyncPowerPointStateTimerOnElapsed));
                }
                finally
                {
                    // Restarting in finally keeps polling going even when the update throws, but
                    // only if IsEnabled was not turned off in the meantime.
                    if (IsEnabled)
                    {
                        _syncPowerPointStateTimer.Start();
                    }
                }
            });
        }

        private void UpdatePowerPointState()
        {
            if (!IsSyncPowerPointMode)
            {
                return;
            }

            var slideShowWindow = _getSlideShowWindowFunc.Invoke();
            // With no slide show window there is nothing to sync, and the timer keeps polling.
            if (slideShowWindow == null)
            {
                return;
            }

            // The View wrapper is disposed at the end of each tick.
            using var view = ComScope.Wrap(slideShowWindow.View);
            if (view.Value == null)
            {
                return;
            }

            // IsEndPage is true only in the ppSlideShowDone state; every other state sets it to
            // false.
            _viewModel.IsEndPage = view.Value.State == PpSlideShowState.ppSlideShowDone;
        }

        public void Dispose()
        {
            // Disabling first stops the timer and makes any queued callback return before the
            // timer is disposed.
            IsEnabled = false;
            _syncPowerPointStateTimer.Dispose();
        }
    }
}
