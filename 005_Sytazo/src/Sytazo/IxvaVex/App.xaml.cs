using System.Windows;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Foundation.EsDataCollection;

namespace Sytazo.IxvaVex;

/// <summary>
/// The WPF application; Program.Main creates and runs it. The program runs on with no window open,
/// so closing its last window does not end it.
/// </summary>
public partial class App : Application
{
    private readonly DispatcherUnhandledExceptionReportFilter _unhandledExceptionReportFilter = new();

    public App()
    {
        // The program runs on after an unhandled exception; the filter keeps a repeating one from
        // flooding the reports.
        DispatcherUnhandledException += (_, e) =>
        {
            if (_unhandledExceptionReportFilter.CanReport(e.Exception))
            {
                SIA.CollectionEs?.UnhandledReporter.Report(e.Exception, nameof(DispatcherUnhandledException));
            }

            e.Handled = true;
        };
    }
}
