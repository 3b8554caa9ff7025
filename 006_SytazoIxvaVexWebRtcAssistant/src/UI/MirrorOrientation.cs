/*
 * Declares the four display orientations a mirror can take: portrait, reverse portrait, landscape
 * and reverse landscape, numbered 1 to 4.
 */
using CefSharp;
using CefSharp.Wpf.HwndHost;
using Sytazo.IO;
using Sytazo.IxvaVex.WebRtcAssistant.Browser;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using Sytazo.IxvaVex.WebRtcAssistant.Resize;
using Sytazo.Windows;
using Sytazo.Windows.Core.Interop;
using Sytazo.Windows.Native.Win32;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Timer = System.Timers.Timer;
using Window = System.Windows.Window;

namespace Sytazo.IxvaVex.WebRtcAssistant.UI;

/// <summary>
/// Numbering starts at 1, so an unset field (default 0) matches no member. A cast from an
/// out-of-range integer is not rejected by the enum itself.
/// </summary>
public enum MirrorOrientation
{
    /// <summary>
    /// 竖屏
    /// </summary>
    Portrait = 1,

    /// <summary>
    /// 逆竖屏
    /// </summary>
    ReversePortrait = 2,

    /// <summary>
    /// 横屏
    /// </summary>
    Landscape = 3,

    /// <summary>
    /// 逆横屏
    /// </summary>
    ReverseLandscape = 4,
}
