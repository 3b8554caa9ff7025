/*
 * Startup task that prepares the PPT assistant. It registers the status monitor factory, sets up
 * tracing, switches to the UI thread, loads resources and starts the manager and the communication
 * module. It also defines the trace listener, which sends assistant trace output to the shared log
 * with a daily cap and reports exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Composition;
using Sytazo.Diagnostics.Trace;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.EsDataCollection;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using Sytazo.IxvaVex.PptAssistant.Communication;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.Utils;
using Sytazo.Windows.Threading;
using dotnetCampus.ApplicationStartupManager;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// The startup framework runs this after CommonAssistantStartup and before CoreUI; it is marked not
/// critical.
/// </summary>
[StartupTask(BeforeTasks = StartupTaskNames.CoreUI, AfterTasks = StartupTaskNames.CommonAssistantStartup,
    CriticalLevel = StartupCriticalLevel.NotCritical)]
public sealed class PptAssistantStartup : StartupTask
{
    private ILogTracer _logTracer;

    protected override async Task RunAsync(StartupContext context)
    {
        PopupHacks.DisableSystemMenuPopupAlignment();

        // Registered before Initialize runs, because Initialize resolves IPptServiceStatusMonitor
        // from the container.
        Container.Current.Set<IPptServiceStatusMonitor>(() => { return new PptServiceStatusMonitor(); });

        // Only the first run builds the tracer and replaces the global listener; a later run
        // reuses both.
        if (_logTracer == null)
        {
            _logTracer = Tracer.BuildLogTracer(nameof(PptAssistantStartup));
            _logTracer.TraceLevel = TraceLevel.Debug;
            TraceListener.Instance = new PptAssistantDefaultTracerListener();
        }

        _logTracer.Info("准备切换到UI线程建立PPT监听.");

        // Everything after this runs on the UI thread, so the manager's DispatcherTimer is bound
        // to the application dispatcher.
        await ThreadSwitcher.ResumeForegroundAsync(Application.Current.Dispatcher);
        PptAssistantResources.Load();
        // The returned task is not awaited, so the communication module starts while the registry
        // monitor may still be starting.
        PptAssistantManager.Initialize(_logTracer);

        var appCommunicationModule = new AppCommunicationModule(_logTracer);
        appCommunicationModule.Initialize();

        _logTracer.Info("PPT通信模块已初始化.");

        PathHelper.TryCleanTempFolders();
    }
}

internal class PptAssistantDefaultTracerListener : ITracerListener
{
    private DateTime _date = DateTime.Today;
    private int _createTimes;

    /// <summary>
    /// Allows up to 10000 messages per day and resets the count when the date moves forward. For
    /// example, the 10001st message on one day returns false and is dropped.
    /// </summary>
    private bool IsExistLogQuotas()
    {
        if (DateTime.Today > _date)
        {
            _date = DateTime.Today;
            _createTimes = 0;
        }

        return Interlocked.Increment(ref _createTimes) <= 10000;
    }

    public void Trace(string eventId, string eventValue = null, params string[] tag)
    {
        if (SiaEntry.IsLogDisabled)
        {
            return;
        }

        if (!Log.IsEnabled || !IsExistLogQuotas())
        {
            return;
        }

        // For tags "A" and "B" and value "x" this builds "[PPTAssistant] [A][B]x" followed by a
        // line break.
        var stringBuilder = new StringBuilder("[PPTAssistant] ");
        foreach (var s in tag)
        {
            stringBuilder.Append($"[{s}]");
        }

        stringBuilder.AppendLine(eventValue);
        var message = stringBuilder.ToString();

        // The event id must match exactly, brackets included; any other id, null as well, is
        // logged at info level.
        switch (eventId)
        {
            case "[Error]":
                Log.Error(message);
                break;
            case "[Debug]":
                Log.Debug(message);
                break;
            case "[Warning]":
                Log.Warn(message);
                break;
            default:
                Log.Info(message);
                break;
        }
    }

    /// <summary>
    /// Traces given as key/value parameters are accepted and discarded.
    /// </summary>
    public void Trace(string eventId, IEnumerable<KeyValuePair<string, string>> eventParams, params string[] tag)
    {
    }

    public void Trace(Exception exception, string type = null, params string[] tag)
    {
        // This overload checks only the exception report switch; the log switch and the daily cap
        // do not apply here.
        if (SiaEntry.IsExceptionReportDisabled)
        {
            return;
        }

        // A null type is sent as an empty string, and every exception is reported at the
        // DeveloperMistake level.
        SIA.CollectionEs.Business.Report("PPTAssistant", exception, type ?? string.Empty, ErrorLevel.DeveloperMistake);
    }
}
