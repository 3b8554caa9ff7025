/*
 * Receives the activation request that a second launch sends over IPC. NewProcessInstanceContext
 * is the payload, IAppSingletonProvider is the contract, and ApplicationIpcManager exposes
 * AppSingletonProvider as its handler on the pipe.
 */
using Sytazo.Composition;
using Sytazo.IxvaVex.Api;
using Sytazo.Net.WebServices.EventReport;
using dotnetCampus.Ipc.CompilerServices.Attributes;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Communication.Ipc.AppSingletonProviders;

public class AppSingletonProvider : IAppSingletonProvider
{
    /// <summary>
    /// 被其他地方唤醒。
    /// </summary>
    /// <param name="context"></param>
    public void ActiveInstance(NewProcessInstanceContext context)
    {
        Container.Current.Get<IConnectionWindowManager>().ShowConnectionWindow();
        // Null or empty arguments count as a plain desktop start and report the start event. Any
        // argument at all skips the report, though the window is still shown above.
        if (!(context.CommandLineArgs != null && context.CommandLineArgs.Any()))
        {
            // 事件上报
            ((IEventReporter)SIA.Collection).ReportEvent("SIA_Start_Desktop");
        }
    }
}

public class NewProcessInstanceContext
{
    public string[]? CommandLineArgs { get; set; }

    public string? ProcessApplicationFilePath { get; set; }
}

/// <summary>
/// Proxy calls wait up to 10000 ms, and IPC exceptions are not passed on to the caller.
/// </summary>
[IpcPublic(Timeout = 10000, IgnoresIpcException = true)]
public interface IAppSingletonProvider
{
    void ActiveInstance(NewProcessInstanceContext context);
}
