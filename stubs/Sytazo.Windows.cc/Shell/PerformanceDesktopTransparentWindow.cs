// Stand-in for Sytazo.Windows.Shell.PerformanceDesktopTransparentWindow (the maker's WPF library).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Sytazo.Windows.Controls;

namespace Sytazo.Windows.Shell
{
    /// <summary>
    /// A borderless transparent window over the desktop.
    /// </summary>
    public class PerformanceDesktopTransparentWindow : SafeWindow
    {
        public PerformanceDesktopTransparentWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            // A choice made before the window has a handle is applied once it gets one.
            SourceInitialized += (_, _) => SetExStyle(_isHitThrough);
        }

        private bool _isHitThrough;

        /// <summary>
        /// Lets mouse and touch input pass through the whole window.
        /// </summary>
        protected void SetTransparentHitThrough() => SetExStyle(true);

        /// <summary>
        /// The window takes input again.
        /// </summary>
        protected void SetTransparentNotHitThrough() => SetExStyle(false);

        private void SetExStyle(bool transparent)
        {
            _isHitThrough = transparent;
            var handle = new WindowInteropHelper(this).Handle;
            if (handle == IntPtr.Zero)
            {
                return;
            }

            var style = GetWindowLong(handle, GwlExStyle);
            style = transparent ? style | WsExTransparent : style & ~WsExTransparent;
            SetWindowLong(handle, GwlExStyle, style);
        }

        private const int GwlExStyle = -20;
        private const int WsExTransparent = 0x20;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
