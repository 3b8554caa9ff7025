/*
 * Runs one screen-mirroring session at a time, held in the static _mirrorWindow, between remote
 * mini-program clients and a browser window. StartMirror takes an offer, moves window setup onto
 * the WPF dispatcher, and waits up to 15 seconds for the window to complete a TaskCompletionSource
 * with the answer. ICE candidates come in through AddCandidates and go out through the window's
 * CandidateAdded event to every Mini client. The window's Closed event clears the field.
 * EndMirror, ChangeWindowState, ChangeOrientation and GetReceivedBytes act on whichever window is
 * current and return a fallback result when there is none.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Threading;
using Sytazo.ComponentModel;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Composition;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using Sytazo.IxvaVex.WebRtcAssistant.Models;
using Microsoft.Win32;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.WebRtcAssistant.Browser;
using Sytazo.IxvaVex.WebRtcAssistant.UI;
using System;
using System.Linq;

namespace Sytazo.IxvaVex.WebRtcAssistant;

/// <summary>
/// 投屏管理器
/// </summary>
internal static class MirrorManager
{
    /// <summary>
    /// The current session window. StartMirror replaces it on the dispatcher, and it is set to null
    /// by MirrorWindow_Closed or when StartMirror times out.
    /// </summary>
    private static MirrorWindow _mirrorWindow;

    #region offer处理流程
    /// <summary>
    /// Returns MissingParameter for a null or empty offer. It returns Timeout when no answer
    /// arrives within 15 seconds, Failed when the answer is null or empty, and Success with the
    /// answer otherwise.
    /// </summary>
    public static async Task<(StartMirrorResult Result, string Answer)> StartMirror(string offer, RtcIceServers iceServers = null)
    {
        if (!string.IsNullOrEmpty(offer))
        {
            Log.Info($"iceServers: {iceServers?.IceServers?.Count}");
            // The window completes this with the answer, and any setup failure completes it with
            // null, so the wait below ends early instead of running to the timeout.
            var answerTaskCompletionSource = new TaskCompletionSource<string>();
            // This call is not awaited; the method waits on the completion source instead, and all
            // window work runs on the UI thread as WPF requires.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                try
                {
                    Log.Info("CefEnvironment.InitializeCef Start!");
                    if (!CefEnvironment.InitializeCef())
                    {
                        Log.Error("Cef初始化失败，无法开始WebRtc投屏！");
                        answerTaskCompletionSource?.TrySetResult(null);
                        return;
                    }
                    Log.Info("CefEnvironment.InitializeCef End!");

                    // The old window's Closed handler is removed before closing it, so
                    // MirrorWindow_Closed does not run for it; the field is then overwritten with
                    // the new window.
                    if (_mirrorWindow != null)
                    {
                        //先确保老的连接被断开
                        _mirrorWindow.Closed -= MirrorWindow_Closed;
                        await _mirrorWindow.CloseConnection();
                        _mirrorWindow.Close();
                    }

                    _mirrorWindow = new MirrorWindow(answerTaskCompletionSource);
                    _mirrorWindow.SetFullScreen();
                    Log.Info($"MirrorWindow.Show");
                    _mirrorWindow.Show();
                    _mirrorWindow.CandidateAdded += MirrorWindowOnCandidateAdded;
                    _mirrorWindow.Closed += MirrorWindow_Closed;

                    //共享模式BSID
                    string hotSpotIp = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Services\SharedAccess\Parameters", "ScopeAddress", null)
                        ?.ToString() ?? string.Empty;

                    // hotSpotIp is the ScopeAddress value from the SharedAccess service registry
                    // parameters, or empty when that value is missing. It goes to the window
                    // together with a free local TCP port.
                    _mirrorWindow.SetHotSpotInfo(hotSpotIp, GetPort());
                    if (iceServers != null)
                    {
                        _mirrorWindow.SetIceServer(iceServers);
                    }

                    // These timestamps, to the millisecond, mark when the offer was handed over
                    // and when the wait for the answer ended.
                    MirrorProcessLifeSpan.SetOfferTimeStamp = DateTime.Now.ToString("HH:mm:ss.fff");
                    _mirrorWindow.SetOffer(offer, answerTaskCompletionSource);
                }
                catch (Exception e)
                {
                    Log.Error("启动投屏异常", e);
                    answerTaskCompletionSource?.TrySetResult(null);
                }
            });
            // Example: if the window sets the answer after 3 seconds, firstResult is the
            // completion task; if nothing arrives within 15 seconds, the delay task finishes
            // first.
            var firstResult = await Task.WhenAny(answerTaskCompletionSource.Task, Task.Delay(TimeSpan.FromSeconds(15)));
            MirrorProcessLifeSpan.ReceiveAnswserTimeStamp = DateTime.Now.ToString("HH:mm:ss.fff");
            if (firstResult == answerTaskCompletionSource.Task)
            {
                // Reading Result cannot block here because this task has already finished.
                var answer = answerTaskCompletionSource.Task.Result;
                Log.Info("receive answer: \r\n" + answer);
                if (!string.IsNullOrEmpty(answer))
                {
                    return (StartMirrorResult.Success, answer);
                }
                else
                {
                    return (StartMirrorResult.Failed, answer);
                }
            }
            else
            {
                Log.Info("receive answer Timeout");
                // On timeout the window is closed on the dispatcher and the field is cleared;
                // nothing reads the completion source after this.
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _mirrorWindow?.Close();
                    _mirrorWindow = null;
                });
                return (StartMirrorResult.Timeout, null);
            }
        }
        else
        {
            return (StartMirrorResult.MissingParameter, null);
        }
    }
    
    #endregion

    #region 接受处理candidates
    public static void AddCandidates(GatherCandidatesMessageContent candidates)
    {
        // Candidates are dropped when no session window exists.
        _mirrorWindow?.AddCandidates(candidates);
    }
    #endregion

    #region 获取本机能用的端口
    /// <summary>
    /// Binding a listener to port 0 lets the operating system pick a free port, which is read back
    /// and the listener stopped. It makes up to three attempts and returns 0 if all of them throw.
    /// </summary>
    private static int GetPort()
    {
        int attemptsLeft = 3;
        while (attemptsLeft > 0)
        {
            attemptsLeft--;
            try
            {
                TcpListener l = new TcpListener(IPAddress.Any, 0);
                l.Start();//开始监听   
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                return port;
            }
            catch (Exception e)
            {
                Log.Error("[MirrorManager] GetPort Failed", e);
            }
        }
        return 0;
    }
    #endregion

    #region 将自己收集到的ice发送个小程序
    /// <summary>
    /// Sends each candidate the window gathers to every connected client whose Type is Mini, as a
    /// WebRtc SendCanditates message.
    /// </summary>
    private static void MirrorWindowOnCandidateAdded(object sender, GatherCandidatesMessageContent e)
    {
        // 发给所有的小程序
        Container.Current.Get<IClientManager>().GetClients().Where(x => x.Type == ClientType.Mini)
            .ForEach((IClient client) =>
            {
                client.CommunicationClient.Send<GatherCandidatesMessageContent>(MessageCategory.WebRtc, WebRtcMessageIds.SendCanditates, e, false);
            });
    }
    #endregion

    #region 停止投屏相关事件处理
    private static void MirrorWindow_Closed(object sender, EventArgs e)
    {
        // Only the current window clears the field; a Closed event from a window that was already
        // replaced is ignored.
        if (object.Equals(sender, _mirrorWindow))
        {
            _mirrorWindow.CandidateAdded -= MirrorWindowOnCandidateAdded;
            _mirrorWindow.Closed -= MirrorWindow_Closed;
            _mirrorWindow = null;
        }
    }

    public static async Task<int> GetReceivedBytes()
    {
        // Returns -2 when there is no session window.
        if (_mirrorWindow != null)
        {
            return await _mirrorWindow.GetReceivedBytes();
        }
        return -2;
    }

    public static event EventHandler StopMirrorBySelf;
    /// <summary>
    /// Ends the local session, sends NotifyEndMirror with no content to every Mini client, then
    /// raises StopMirrorBySelf with a null sender.
    /// </summary>
    public static void NotifyEndMirror()
    {
        EndMirror();
        // 发给所有的小程序
        Container.Current.Get<IClientManager>().GetClients().Where(x => x.Type == ClientType.Mini)
            .ForEach((IClient client) =>
            {
                client.CommunicationClient.Send<object?>(MessageCategory.WebRtc, WebRtcMessageIds.NotifyEndMirror, null, false);
            });
        StopMirrorBySelf?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Closes the connection first, then posts the window's Close to the dispatcher. It returns
    /// true as soon as a window existed, before the close has run; the Closed event then clears the
    /// field.
    /// </summary>
    public static async Task<bool> EndMirror()
    {
        if (_mirrorWindow != null)
        {
            await _mirrorWindow.CloseConnection();
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _mirrorWindow?.Close();
            });
            return true;
        }
        return false;
    }
    #endregion

    #region 窗口状态与方向
    /// <summary>
    /// Accepts only the exact strings normal and minimized; any other string gives BadParameter,
    /// and with no window the result is NotStarted. Success is returned once the change is queued,
    /// and the window is checked again on the dispatcher because it may have closed in the
    /// meantime.
    /// </summary>
    public static ChangeWindowStatesResult ChangeWindowState(string state)
    {
        if (_mirrorWindow != null)
        {
            if (state == "normal")
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (_mirrorWindow != null)
                    {
                        _mirrorWindow.WindowState = System.Windows.WindowState.Normal;
                    }
                });
                return ChangeWindowStatesResult.Success;
            }
            else if (state == "minimized")
            {
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (_mirrorWindow != null)
                    {
                        _mirrorWindow.WindowState = System.Windows.WindowState.Minimized;
                    }
                });
                return ChangeWindowStatesResult.Success;
            }
            return ChangeWindowStatesResult.BadParameter;
        }
        return ChangeWindowStatesResult.NotStarted;
    }

    public static void ChangeOrientation(MirrorOrientation orientation)
    {
        if (_mirrorWindow != null)
        {
            // The change is queued on the UI thread, and the window is checked again there because
            // it may have closed.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _mirrorWindow?.ChangeOrientation(orientation);
            });
        }
    }
    #endregion
}
