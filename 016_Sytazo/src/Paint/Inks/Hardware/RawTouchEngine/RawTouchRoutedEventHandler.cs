using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Paint.Inks.Hardware.RawTouchEngine
{
    /// <summary>
    /// Represents a method that will handle raw touch definition events.
    /// </summary>
    public delegate void RawTouchRoutedEventHandler(object sender, RawTouchEventArgs e);
}
