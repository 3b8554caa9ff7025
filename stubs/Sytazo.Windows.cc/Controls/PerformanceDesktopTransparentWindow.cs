// Stand-in for Sytazo.Windows.Controls.PerformanceDesktopTransparentWindow (the maker's WPF library).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Sytazo.Windows.Controls
{
    /// <summary>
    /// A borderless, transparent, topmost window over the desktop whose mouse input can be let
    /// through to the windows beneath (WS_EX_TRANSPARENT) or taken.
    /// </summary>
    public class PerformanceDesktopTransparentWindow : SafeWindow
    {
        private const int GwlExStyle = -20;
        private const int WsExTransparent = 0x20;
        private const int WsExLayered = 0x80000;

        private bool _isHitThrough;

        public PerformanceDesktopTransparentWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            Topmost = true;
            SourceInitialized += (_, _) => ApplyHitThrough();
        }

        public void SetTransparentHitThrough()
        {
            _isHitThrough = true;
            ApplyHitThrough();
        }

        public void SetTransparentNotHitThrough()
        {
            _isHitThrough = false;
            ApplyHitThrough();
        }

        private void ApplyHitThrough()
        {
            var hwnd = new WindowInteropHelper(this).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }

            var style = GetWindowLong(hwnd, GwlExStyle) | WsExLayered;
            style = _isHitThrough ? style | WsExTransparent : style & ~WsExTransparent;
            SetWindowLong(hwnd, GwlExStyle, style);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
