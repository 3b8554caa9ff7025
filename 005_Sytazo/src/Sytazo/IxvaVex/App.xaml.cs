using System.Windows;

namespace Sytazo.IxvaVex;

/// <summary>
/// The WPF application; Program.Main creates and runs it. The program lives in the notification
/// area, so closing its last window does not end it.
/// </summary>
public partial class App : Application
{
}
