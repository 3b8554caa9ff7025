/*
 * Hands this launch's command-line arguments and executable path to an instance already running in
 * the same session, which registers IAppSingletonProvider on the session-scoped pipe. The call
 * travels through a proxy that dotnetCampus.Ipc generates from that interface.
 */
using System.Diagnostics;
using Sytazo.IxvaVex.Communication.Ipc.Core;
using dotnetCampus.Ipc.CompilerServices.GeneratedProxies;
using dotnetCampus.Ipc.Pipes;
using Process = System.Diagnostics.Process;

namespace Sytazo.IxvaVex.Communication.Ipc.AppSingletonProviders;

public static class AppSingletonManager
{
    public static async Task ActiveExistsInstanceAsync(string[] args)
    {
        // MainModule can be null, so the receiving side must accept a null
        // ProcessApplicationFilePath.
        var activeInstanceContext = new NewProcessInstanceContext
        {
            CommandLineArgs = args,
            ProcessApplicationFilePath = Process.GetCurrentProcess().MainModule?.FileName,
        };
        var ipcProvider = new IpcProvider();
        ipcProvider.StartServer();

        // The target pipe name comes from SiaIpcContext, so it matches the name the running
        // instance's server was created with.
        var peerProxy = await ipcProvider.GetAndConnectToPeerAsync(SiaIpcContext.IpcPipeName);
        var ipcProxy = ipcProvider.CreateIpcProxy<IAppSingletonProvider>(peerProxy);
        // The interface's IpcPublic attribute sets a 10000 ms timeout and ignores IPC exceptions
        // for this call.
        ipcProxy.ActiveInstance(activeInstanceContext);
    }
}
