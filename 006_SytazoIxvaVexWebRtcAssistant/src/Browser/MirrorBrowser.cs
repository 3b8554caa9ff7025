/*
 * A WPF-hosted Chromium control that reports itself transparent to hit testing, so mouse input
 * reaches whatever is underneath.
 */
using System;
using Sytazo.Windows;
using CefSharp.Wpf.HwndHost;

namespace Sytazo.IxvaVex.WebRtcAssistant.Browser;

/// <summary>
/// 鼠标事件穿透的Browser控件
/// </summary>
public class MirrorBrowser : ChromiumWebBrowser
{
    protected override nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        if (msg == 0x84 /* WM_NCHITTEST */)
        {
            // Setting handled stops the base procedure from also answering this hit test.
            handled = true;
            return new IntPtr(-1 /* HTTRANSPARENT */);
        }

        return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
    }
}
