using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.PptAssistant.UI;
using Microsoft.Office.Interop.PowerPoint;
using Sytazo.Windows.Native.Win32;
using Window = System.Windows.Window;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// Drives the running slide show (page turns, exit) and the assistant's mode (select, pen,
    /// eraser), and keeps the overlay windows on the slide show's screen. Every call does nothing
    /// once the service is disposed or has no presentation.
    /// </summary>
    internal class SlideShowController
    {
        private readonly ILogTracer _log;
        private readonly MainWindow _mainWindow;
        private readonly MainViewModel _viewModel;
        private readonly Func<SlideShowWindow?> _getSlideShowWindow;
        private readonly Func<int> _getApplicationHwnd;
        private readonly Func<bool> _isEmptyService;
        private readonly Func<bool> _isDisposed;
        private readonly Func<PowerPointType> _getPowerPointType;

        public SlideShowController(ILogTracer log, MainWindow mainWindow, MainViewModel viewModel,
            Func<SlideShowWindow?> getSlideShowWindow, Func<int> getApplicationHwnd, Func<bool> isEmptyService,
            Func<bool> isDisposed, Func<PowerPointType> getPowerPointType)
        {
            _log = log;
            _mainWindow = mainWindow;
            _viewModel = viewModel;
            _getSlideShowWindow = getSlideShowWindow;
            _getApplicationHwnd = getApplicationHwnd;
            _isEmptyService = isEmptyService;
            _isDisposed = isDisposed;
            _getPowerPointType = getPowerPointType;
        }

        private bool CanControl => !_isDisposed() && !_isEmptyService();

        public void Previous() => WithView(view => view.Previous());

        public void Next() => WithView(view => view.Next());

        /// <summary>
        /// Jumps to the 1-based slide <paramref name="index"/>; WPS has no jump.
        /// </summary>
        public void Goto(int index)
        {
            if (_getPowerPointType() == PowerPointType.Wps)
            {
                return;
            }

            WithView(view => view.GotoSlide(index));
        }

        public void GotoSelectMode()
        {
            _viewModel.ControlPanelViewModel.PowerPointMode = PowerPointMode.Select;
        }

        /// <summary>
        /// Pen mode, with <paramref name="penColor"/> when given, else the last colour.
        /// </summary>
        public void GotoPenMode(Color? penColor)
        {
            if (penColor.HasValue)
            {
                _viewModel.PenSettingViewModel.PenColor = penColor.Value;
            }

            _viewModel.ControlPanelViewModel.PowerPointMode = PowerPointMode.Pen;
        }

        public void GotoEraserMode()
        {
            _viewModel.ControlPanelViewModel.PowerPointMode = PowerPointMode.Eraser;
        }

        /// <summary>
        /// Ends the slide show; the show's end event hides the assistant. If the show can't be
        /// reached, the assistant hides itself.
        /// </summary>
        public async Task ExitAsync()
        {
            _viewModel.ControlPanelViewModel.PowerPointMode = PowerPointMode.Select;
            if (!WithView(view => view.Exit()))
            {
                await _mainWindow.CleanHideAsync();
            }
        }

        /// <summary>
        /// Brings the slide show to the front with the overlay windows above it, so keys and page
        /// turns reach the show the user sees.
        /// </summary>
        public void SetForeground()
        {
            if (!CanControl)
            {
                return;
            }

            var slideShowWindow = _getSlideShowWindow();
            if (slideShowWindow == null)
            {
                return;
            }

            _log.IgnoreException(() =>
            {
                int hwnd = _getApplicationHwnd();
                if (hwnd != 0)
                {
                    AllowSetForegroundWindow(GetProcessIdOfWindow(new IntPtr(hwnd)));
                }

                slideShowWindow.Activate();
                _mainWindow.MainInkBoardWindow.Topmost = true;
                _mainWindow.Topmost = true;
                _mainWindow.Activate();
            });
        }

        /// <summary>
        /// Moves both overlay windows onto the monitor showing the slide show.
        /// </summary>
        public void UpdateScreenOfWindow()
        {
            var slideShowWindow = _getSlideShowWindow();
            if (slideShowWindow == null)
            {
                return;
            }

            _log.IgnoreException(() =>
            {
                var monitor = User32.MonitorFromWindow(slideShowWindow.HWND, MonitorFlag.MONITOR_DEFAULTTONEAREST);
                var info = new MonitorInfo { Size = (uint)Marshal.SizeOf<MonitorInfo>() };
                if (!User32.GetMonitorInfo(monitor, ref info))
                {
                    return;
                }

                var bounds = new Rect(info.MonitorRect.Left, info.MonitorRect.Top, info.MonitorRect.Width, info.MonitorRect.Height);
                MoveTo(_mainWindow.MainInkBoardWindow, bounds);
                MoveTo(_mainWindow, bounds);
            });
        }

        /// <summary>
        /// Places the window over <paramref name="pixelBounds"/>, converted to its own units.
        /// </summary>
        private static void MoveTo(Window window, Rect pixelBounds)
        {
            var source = PresentationSource.FromVisual(window);
            var bounds = source?.CompositionTarget == null
                ? pixelBounds
                : Rect.Transform(pixelBounds, source.CompositionTarget.TransformFromDevice);
            window.Left = bounds.Left;
            window.Top = bounds.Top;
            window.Width = bounds.Width;
            window.Height = bounds.Height;
        }

        /// <summary>
        /// Runs <paramref name="action"/> on the show's view, releasing the view after; false when
        /// there is no show or the call failed.
        /// </summary>
        private bool WithView(Action<SlideShowView> action)
        {
            if (!CanControl)
            {
                return false;
            }

            var slideShowWindow = _getSlideShowWindow();
            if (slideShowWindow == null)
            {
                return false;
            }

            bool done = false;
            _log.IgnoreException(() =>
            {
                using var view = ComScope.Wrap(slideShowWindow.View);
                if (view.Value == null)
                {
                    return;
                }

                action(view.Value);
                done = true;
            });
            return done;
        }

        [DllImport("user32.dll")]
        private static extern bool AllowSetForegroundWindow(int processId);

        private static int GetProcessIdOfWindow(IntPtr hwnd)
        {
            GetWindowThreadProcessId(hwnd, out int processId);
            return processId;
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowThreadProcessId(IntPtr hwnd, out int processId);
    }
}
