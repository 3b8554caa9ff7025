/*
 * Code-behind for a WPF debugging window that only loads its layout from XAML and has no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using Sytazo.IxvaVex.WebRtcAssistant.Models;
using MessageBox = System.Windows.MessageBox;
using WindowState = System.Windows.WindowState;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace Sytazo.IxvaVex.WebRtcAssistant
{
    /// <summary>
    /// RTCDebugWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RTCDebugWindow : Window
    {
        public RTCDebugWindow()
        {
            // InitializeComponent is generated from the XAML and builds the controls declared
            // there, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}
