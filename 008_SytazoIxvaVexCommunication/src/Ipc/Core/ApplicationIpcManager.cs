/*
 * Lazily builds the one IpcProvider for this process, named after the session-scoped pipe, and
 * registers the single-instance handler on it before the server starts. The helper types plug into
 * that provider's configuration. SiaIpcLogger forwards library logs at or above a configured
 * level, IpcLoggerConfiguration stores that level, and IpcSharedArrayPool hands the library
 * buffers from the shared byte pool.
 */
using System.Buffers;
using Sytazo.Configurations;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Communication.Ipc.AppSingletonProviders;
using dotnetCampus.Ipc.CompilerServices.GeneratedProxies;
using dotnetCampus.Ipc.Context;
using dotnetCampus.Ipc.Pipes;
using dotnetCampus.Ipc.Utils.Buffers;
using dotnetCampus.Ipc.Utils.Logging;

namespace Sytazo.IxvaVex.Communication.Ipc.Core;

public class ApplicationIpcManager
{
    private readonly IAppConfigurator _appConfigurator;

    /// <summary>
    /// Stays null until the first GetOrCreateIpcProvider call, and after that is never replaced.
    /// </summary>
    private IpcProvider? _ipcProvider;
    private readonly object _locker = new();

    public ApplicationIpcManager(IAppConfigurator appConfigurator)
    {
        _appConfigurator = appConfigurator;
    }

    /// <summary>
    /// The provider is built with double-checked locking. The outer null test skips the lock once a
    /// provider exists, and the inner test stops two racing callers from each creating a server on
    /// the same pipe name.
    /// </summary>
    public IpcProvider GetOrCreateIpcProvider()
    {
        if (_ipcProvider is null)
        {
            lock (_locker)
            {
                if (_ipcProvider is null)
                {
                    _ipcProvider = new IpcProvider(SiaIpcContext.IpcPipeName,
                        new IpcConfiguration
                        {
                            SharedArrayPool = new IpcSharedArrayPool(),
                            IpcLoggerProvider = loggerName =>
                            {
                                // The logger factory reads the configuration each time the library
                                // asks for a named logger, so a logger sees the level stored when
                                // it was created.
                                var loggerConfiguration = _appConfigurator.Of<IpcLoggerConfiguration>();
                                return new SiaIpcLogger(loggerName, loggerConfiguration);
                            },
                            AutoReconnectPeers = false,
                        });
                    // The joint is registered before StartServer, so requests arriving on the new
                    // server can reach the handler.
                    CreateIpcJoint(_ipcProvider);
                    _ipcProvider.StartServer();
                }
            }
        }

        return _ipcProvider;
    }

    private void CreateIpcJoint(IpcProvider ipcProvider)
    {
        ipcProvider.CreateIpcJoint<IAppSingletonProvider>(new AppSingletonProvider());
    }
}

internal class SiaIpcLogger : IpcLogger
{
    private readonly IpcLoggerConfiguration _ipcLoggerConfiguration;

    public SiaIpcLogger(string name, IpcLoggerConfiguration ipcLoggerConfiguration) : base(name)
    {
        _ipcLoggerConfiguration = ipcLoggerConfiguration;
    }

    protected override void Log<TState>(LogLevel logLevel, TState state, Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        // Messages below the configured level are dropped, and everything passed through is
        // written at Info level. For example, with a level of Warning, a Warning or Error entry is
        // logged and Information is dropped.
        if (logLevel >= _ipcLoggerConfiguration.LogLevel)
        {
            IO.Log.Info(formatter(state, exception));
        }
    }
}

internal class IpcLoggerConfiguration : Configuration
{
    public LogLevel LogLevel
    {
        // An unset value falls back to Information.
        get => (LogLevel)(GetInt32(nameof(LogLevel)) ?? (int)LogLevel.Information);
        set => SetValue((int)value, nameof(LogLevel));
    }
}

/// <summary>
/// Adapts the library's buffer interface to ArrayPool&lt;byte&gt;.Shared. Rent can return an array
/// longer than minLength, so callers must track the length they actually use.
/// </summary>
internal class IpcSharedArrayPool : ISharedArrayPool
{
    private readonly ArrayPool<byte> _arrayPool;

    public IpcSharedArrayPool()
    {
        _arrayPool = ArrayPool<byte>.Shared;
    }

    public byte[] Rent(int minLength)
    {
        return _arrayPool.Rent(minLength);
    }

    public void Return(byte[] array)
    {
        _arrayPool.Return(array);
    }
}

/// <summary>
/// Holds the pipe name that both the server side and the activating side use.
/// </summary>
internal class SiaIpcContext
{
    public static readonly string IpcPipeName;

    static SiaIpcContext()
    {
        using var process = System.Diagnostics.Process.GetCurrentProcess();
        // Adding the session id keeps instances in different user sessions apart, so a second
        // launch only finds an instance in its own session.
        IpcPipeName = $"IxvaVex_{process.SessionId}";
    }
}
