/*
 * Makes CEF browser windows let mouse clicks pass through. Each hook answers WM_NCHITTEST with
 * HTTRANSPARENT, so the hit goes to whatever lies beneath, and hands every other message to the
 * window procedure it replaced.
 */
using System;
using CefSharp;
using CefSharp.Handler;
using Sytazo.Windows.Core.Interop;
using Sytazo.Windows.Native.Win32;

namespace Sytazo.IxvaVex.WebRtcAssistant.Browser;

internal class HookLifeSpanHandler : LifeSpanHandler
{
    /// <summary>
    /// Must hold the replaced procedure before the hook first runs, because CallWindowProc forwards
    /// every other message to it.
    /// </summary>
    private nint oldCefBrowserWndProc = 0;
    private WindowProc hookCefBrowserWndProc = null!;

    private nint oldWidgetWndProc = 0;
    private WindowProc hookWidgetWndProc = null!;

    private nint HookCefBrowserWndProc(nint hwnd, uint msg, nint wParam, nint lParam)
    {
        if (msg == 0x84 /* WM_NCHITTEST */)
        {
            return new IntPtr(-1 /* HTTRANSPARENT */);
        }

        return User32.CallWindowProc(oldCefBrowserWndProc, hwnd, msg, wParam, lParam);
    }

    private nint HookWidgetWndProc(nint hwnd, uint msg, nint wParam, nint lParam)
    {
        if (msg == 0x84 /* WM_NCHITTEST */)
        {
            return new IntPtr(-1 /* HTTRANSPARENT */);
        }

        return User32.CallWindowProc(oldWidgetWndProc, hwnd, msg, wParam, lParam);
    }
}
