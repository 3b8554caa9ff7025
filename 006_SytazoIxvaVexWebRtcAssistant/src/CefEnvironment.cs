/*
 * Sets up the embedded Chromium runtime once per process so that a mirror window can host a
 * browser. InitializeCef returns at once if the runtime is already running. Otherwise it turns on
 * high-DPI support, builds settings through GetCefSettings and starts the runtime with a WPF
 * process handler bound to the current application's dispatcher, so Application.Current must exist
 * when it runs. The browser subprocess path and the resolver's DLL lookup both use the folder of
 * the executing assembly. Failures are logged and reported as false, not thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Sytazo.ComponentModel;
using Sytazo.IO;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.WebRtcAssistant.Browser;
using CefSharp;
using CefSharp.Wpf.HwndHost;
using LogSeverity = CefSharp.LogSeverity;

namespace Sytazo.IxvaVex.WebRtcAssistant;

/// <summary>
/// 浏览器环境管理 - 处理CefSharp初始化
/// </summary>
internal static class CefEnvironment
{
    static CefEnvironment()
    {
    }

    /// <summary>
    /// Chromium's own log goes to cef.log in this Log subfolder of the application data folder.
    /// </summary>
    private static string LogDir =>
        Path.Combine(SIA.Path.ApplicationDataFolder, "Log");

    public static bool InitializeCef()
    {
        try
        {
            // Later calls, such as each StartMirror, find the runtime already up and succeed
            // without initializing again.
            if (Cef.IsInitialized)
            {
                return true;
            }

            if (!Cef.IsInitialized)
            {
                Cef.EnableHighDPISupport();

                var settings = GetCefSettings();
                CefSharpSettings.ConcurrentTaskExecution = true;
                // The true argument asks CefSharp to check its dependencies. The handler gets the
                // WPF dispatcher because GetCefSettings turns on the external message pump, so the
                // handler must schedule Chromium's pump work on that UI thread.
                Cef.Initialize(settings, true, browserProcessHandler: new WpfBrowserProcessHandler(System.Windows.Application.Current.Dispatcher));

                return true;
            }
        }
        catch (Exception e)
        {
            Log.Error($"[BrowserEnvironment] InitializeCefAsync Failed.", e);
        }

        return false;
    }

    private static Assembly AssemblyLoadContext_Resolving(AssemblyLoadContext loadContext, AssemblyName assemblyName)
    {
        // Only assemblies whose name starts with CefSharp, ignoring case, are redirected to a DLL
        // of the same name beside the executing assembly. Any other name, or a missing file,
        // returns null so normal probing goes on.
        if (assemblyName.Name != null && assemblyName.Name.StartsWith("CefSharp", StringComparison.OrdinalIgnoreCase))
        {
            var fileName = Path.Combine(GetCefCoreFolder(), assemblyName.Name + ".dll");
            if (File.Exists(fileName))
            {
                try
                {
                    //可以解决System.IO.FileLoadException 的问题 
                    //"System.IO.FileLoadException: Assembly with same name is already loaded"
                    return Assembly.LoadFrom(fileName);
                }
                catch (Exception e)
                {
                    // A load failure is logged and returns null, the same as not finding the
                    // assembly.
                    Log.Error(@"LoadFrom浏览器失败", e);
                    return null;
                }
            }
        }

        return null;
    }

    private static CefSettings GetCefSettings()
    {
        var settings = new CefSettings();
        settings.CefCommandLineArgs.Add("disable-legacy-window");
        // These switches suit a page that plays a remote stream with no one at the keyboard: media
        // streams are on, autoplay needs no user gesture, and turning off
        // WebRtcHideLocalIpsWithMdns keeps plain local IP addresses in ICE candidates instead of
        // mDNS names.
        settings.CefCommandLineArgs.Add("enable-media-stream");
        settings.CefCommandLineArgs.Add("autoplay-policy", "no-user-gesture-required");
        settings.CefCommandLineArgs.Add("disable-features", "WebRtcHideLocalIpsWithMdns");
        settings.CefCommandLineArgs.Add("disable-webrtc-hw-decoding");

        // 设置子进程路径
        settings.BrowserSubprocessPath = Path.Combine(GetCefCoreFolder(), "SIA.BrowserSubprocess.exe");

        // Verbose Chromium logging only in debug builds; otherwise the default severity applies.
        if (DebuggingProperties.IsDebug)
        {
            settings.LogSeverity = LogSeverity.Verbose;
        }
        settings.LogFile = Path.Combine(LogDir, "cef.log");
        // These two settings work together: Chromium does not run its own message-loop thread and
        // instead asks the process handler passed in InitializeCef to schedule pump work.
        settings.MultiThreadedMessageLoop = false;
        settings.ExternalMessagePump = true;

        return settings;
    }

    private static string GetCefCoreFolder()
    {
        return Directory.GetParent(Assembly.GetExecutingAssembly().Location)!.FullName;
    }
}
