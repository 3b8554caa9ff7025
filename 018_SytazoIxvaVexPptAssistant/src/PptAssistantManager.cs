/*
 * Watches for a running PowerPoint process with a timer on the UI thread and keeps at most one
 * presentation service in a static field. It exposes the service's page and mode operations both
 * as shared commands and as Try methods. Initialize checks the registry through PptServiceHelper
 * to decide whether to start the timer, then subscribes to a registry status monitor so that later
 * installs or removals of the teaching client start or stop listening. On each tick the timer
 * creates the service if a process exists, or drops a service that has been disposed. Every
 * handler forwards with a null check, so calls made while no service exists do nothing.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Composition;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.PptAssistant.Communication;
using Sytazo.IxvaVex.PptAssistant.PptService;
using Sytazo.Windows.Input;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
///PPT助手入口管理器
/// </summary>
public static class PptAssistantManager
{
    private static ILogTracer _logTracer;
    /// <summary>
    /// Created on first StartListen and then reused; StopListen only stops it, so the Tick
    /// subscription is added just once.
    /// </summary>
    private static DispatcherTimer _checkPowerPointTimer;
    /// <summary>
    /// Milliseconds, so the process check runs every 2.5 seconds while listening.
    /// </summary>
    private const int PptProcessCheckInterval = 2500;

    private static IPptService _pptService;

    /// <summary>
    /// Set during a check so that a tick arriving before the check has finished returns at once.
    /// </summary>
    private static bool _isPowerPointProcessChecking;


    /// <summary>
    /// Wires every shared command to a handler below. The commands exist as soon as this type is
    /// first touched, even before Initialize or any service exists.
    /// </summary>
    static PptAssistantManager()
    {
        PptAssistantCommands.PreviousPage = new DelegateCommand(OnPreviousPage);
        PptAssistantCommands.NextPage = new DelegateCommand(OnNextPage);
        PptAssistantCommands.GotoSlide = new DelegateCommand<int>(OnGotoSlide);
        PptAssistantCommands.GotoSelectMode = new DelegateCommand(OnGotoSelectMode);
        PptAssistantCommands.GotoPenMode = new DelegateCommand<Color?>(OnGotoPenMode);
        PptAssistantCommands.GotoEraserMode = new DelegateCommand(OnGotoEraserMode);
        PptAssistantCommands.Exit = new DelegateCommand(OnExit);
        PptAssistantCommands.Share = new DelegateCommand(OnShare);
        PptAssistantCommands.UpdateSlideViewModelInfo = new DelegateCommand<bool>(OnUpdateSlideViewModelInfo);
        PptAssistantCommands.SetCurrentSlideShowWindowForeground = new DelegateCommand(OnSetCurrentSlideShowWindowForeground);
        PptAssistantCommands.ShowPerceptionResult = new DelegateCommand<System.Windows.Controls.Control>(OnShowPerceptionResult);
    }

    /// <summary>
    /// Returns only after the registry monitor has been started or has failed. The timer itself may
    /// already be running before this await.
    /// </summary>
    public static async Task Initialize(ILogTracer logTracer)
    {
        _logTracer = logTracer;

        PptServiceHelper.SetLogTracer(logTracer);

        if (PptServiceHelper.IsPptServiceCanRun())
        {
            StartListen();

            _logTracer?.Info("PPT监听服务已启动.");
        }
        else
        {
            _logTracer?.Info("检测到安装了教学客户端，PPT监听服务无需启动.");
        }

        // Failures in resolving or starting the monitor are logged and swallowed. Listening then
        // keeps the state chosen above and no longer reacts to registry changes.
        try
        {
            var pptServiceStatusMonitor = Container.Current.Get<IPptServiceStatusMonitor>();
            pptServiceStatusMonitor.PptServiceStatusChanged += StatusMonitorOnPptServiceStatusChanged;
            if (await pptServiceStatusMonitor.StartMonitor())
            {
                _logTracer?.Info(@"监听注册表 SOFTWARE\Velsatec 成功");
            }
        }
        catch (Exception e)
        {
            _logTracer?.Error(
                $"监听注册表 SOFTWARE\\Velsatec 发生异常，无法动态响应教学客户端的安装/卸载。异常信息：{e}");
        }
    }

    private static void StatusMonitorOnPptServiceStatusChanged(object sender, EventArgs e)
    {
        // Runs the work on the application dispatcher, so the timer and the service field are only
        // touched on the UI thread, as the tick handler does.
        Application.Current.Dispatcher.InvokeAsync(() =>
        {
            if (PptServiceHelper.IsPptServiceCanRun())
            {
                // Starts only when the timer is missing or stopped, so repeated registry
                // notifications while listening change nothing.
                if (_checkPowerPointTimer == null || !_checkPowerPointTimer.IsEnabled)
                {
                    StartListen();

                    _logTracer?.Info("检测到卸载了教学客户端，PPT监听服务已启动.");
                }
            }
            else
            {
                // Stops only a running timer. A notification that arrives while listening is
                // already off does nothing.
                if (_checkPowerPointTimer != null && _checkPowerPointTimer.IsEnabled)
                {
                    _logTracer?.Info("检测到安装了教学客户端，停止并清理PPT服务");
                    StopListen();
                }
            }
        });
    }

    /// <summary>
    /// 开启监听
    /// </summary>
    public static void StartListen()
    {
        if (_checkPowerPointTimer == null)
        {
            _checkPowerPointTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(PptProcessCheckInterval)
            };

            _checkPowerPointTimer.Tick += CheckPowerPointProcess;
        }

        // DispatcherTimer raises Tick on the dispatcher of the thread that created it, which is
        // why callers do this on the UI thread.
        _checkPowerPointTimer.Start();
    }

    /// <summary>
    /// 停止监听
    /// </summary>
    public static void StopListen()
    {
        _checkPowerPointTimer?.Stop();

        // A null service, or one that is already disposed, is left as it is and nothing is logged.
        if (_pptService != null && !_pptService.IsDisposed)
        {
            _pptService.Dispose();
            _pptService = null;

            // Forces a full collection and blocks until pending finalizers have run. Objects
            // released by the disposed service are then finalized now rather than at a later
            // collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            _logTracer?.Info("PPT监听服务已停止.");
        }
    }

    /// <summary>
    /// 尝试返回PowerPoint信息
    /// </summary>
    public static bool TryGetPowerPointInfo(out PowerPointInfo powerPointInfo)
    {
        // Yields false both when no service exists and when the service returns no info.
        powerPointInfo = _pptService?.GetPowerPointInfo();

        return powerPointInfo != null;
    }

    /// <summary>
    /// 尝试上一页
    /// </summary>
    public static PowerPointCallResult TryPreviousPage()
    {
        if (_pptService == null)
        {
            return new PowerPointCallResult(false, PowerPointCallResultCode.ServiceNotInitialize);
        }

        // The page change is only queued on the dispatcher. A success result means a service
        // existed when this call was made, not that the page has already moved.
        Application.Current.Dispatcher.InvokeAsync(OnPreviousPage);

        return PowerPointCallResult.SuccessResult;
    }

    /// <summary>
    /// 尝试下一页
    /// </summary>
    public static PowerPointCallResult TryNextPage()
    {
        if (_pptService == null)
        {
            return new PowerPointCallResult(false, PowerPointCallResultCode.ServiceNotInitialize);
        }

        Application.Current.Dispatcher.InvokeAsync(OnNextPage);

        return PowerPointCallResult.SuccessResult;
    }

    /// <summary>
    /// 尝试跳转指定页面
    /// </summary>
    public static PowerPointCallResult TryOnGotoSlide(int index)
    {
        if (_pptService == null)
        {
            return new PowerPointCallResult(false, PowerPointCallResultCode.ServiceNotInitialize);
        }

        // WPS sessions do not support jumping to a slide by index; they get NotSupportedException
        // as a result code, and nothing is thrown.
        if (_pptService?.PowerPointType == PowerPointType.Wps)
        {
            return new PowerPointCallResult(false, PowerPointCallResultCode.NotSupportedException);
        }

        Application.Current.Dispatcher.InvokeAsync(() => OnGotoSlide(index));

        return PowerPointCallResult.SuccessResult;
    }

    /// <summary>
    /// 检查是否启动了PPT进程
    /// </summary>
    private static void CheckPowerPointProcess(object sender, EventArgs e)
    {
        // 置一个标记防止这个方法被重复执行
        if (_isPowerPointProcessChecking) return;

        // The finally block clears the flag even if the check throws; otherwise every later tick
        // would return early.
        _isPowerPointProcessChecking = true;
        try
        {
            CheckPowerPointProcessCore();
        }
        finally
        {
            _isPowerPointProcessChecking = false;
        }
    }

    private static void CheckPowerPointProcessCore()
    {
        // A disposed service is treated like no service, so the next tick tries to create a fresh
        // one.
        if (_pptService == null || _pptService.IsDisposed)
        {
            // 预检查，如果不存在PowerPont进程，直接返回
            if (!ProcessHelper.HasPowerPointProcess())
            {
                return;
            }

            // If creation fails the field stays empty, and the next tick 2.5 seconds later tries
            // again while a PowerPoint process still exists.
            if (ServiceFactory.TryCreateService(_logTracer, out var service))
            {
                _pptService = service;
                _pptService?.Initialize();
            }
        }
        else
        {
            // This call may dispose the current service. The check after it then clears the field
            // so the next tick takes the creation branch.
            ServiceFactory.ClearInvalidPptService(_pptService, _logTracer);

            if (_pptService.IsDisposed)
            {
                _pptService = null;
            }
        }
    }

    private static void OnNextPage()
    {
        _pptService?.NextPage();
    }

    private static void OnPreviousPage()
    {
        _pptService?.PreviousPage();
    }

    private static void OnGotoSlide(int index)
    {
        _pptService?.GotoSlide(index);
    }

    private static void OnGotoSelectMode()
    {
        _pptService?.GotoSelectMode();
    }

    private static void OnGotoPenMode(Color? penColor)
    {
        _pptService?.GotoPenMode(penColor);
    }

    private static void OnGotoEraserMode()
    {
        _pptService?.GotoEraserMode();
    }

    private static void OnExit()
    {
        // The returned task is discarded, so the command returns before the exit has finished.
        _pptService?.ExitAsync();
    }

    private static void OnShare()
    {
        _pptService?.Share();
    }

    private static void OnUpdateSlideViewModelInfo(bool isUpdateThumbnails)
    {
        // The task is discarded, so the update goes on after the command returns.
        _pptService?.UpdateSlideViewModelInfoAsync(isUpdateThumbnails);
    }

    private static void OnSetCurrentSlideShowWindowForeground()
    {
        _pptService?.SetCurrentSlideShowWindowForeground();
    }

    private static void OnShowPerceptionResult(System.Windows.Controls.Control control)
    {
        // The anchor is the control's horizontal centre, 8 units above its top edge. A control 120
        // wide gives the local point (60, -8). The perception service takes it relative (0..1) to
        // the slide image, which the overlay window covers during the show.
        var window = Window.GetWindow(control);
        var anchor = control.TranslatePoint(new Point(control.ActualWidth / 2, -8), window);
        // Each coordinate is divided by the window size; for example an anchor at (400, 150) in an
        // 800 by 600 window gives (0.5, 0.25).
        _pptService?.ShowPerceptionResult(new Point(anchor.X / window.ActualWidth, anchor.Y / window.ActualHeight));
    }
}
