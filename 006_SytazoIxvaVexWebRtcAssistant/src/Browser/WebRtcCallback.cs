/*
 * Receives WebRTC signalling calls as JSON strings, turns them into typed objects and hands
 * answers, candidates and the video ratio to the mirror window. Connection-state notices update a
 * connected flag and a five-second timer. The window's Closing event unhooks and disposes that
 * timer, tying its lifetime to the window.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;
using Sytazo.IO;
using Sytazo.Net;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using Sytazo.IxvaVex.WebRtcAssistant.UI;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.WebRtcAssistant.Browser;

internal class WebRtcBrowserCallback
{
    private readonly MirrorWindow _webRtcWindow;
    private bool _isConnected = false;
    /// <summary>
    /// Once started, it fires every 5000 ms on a thread-pool thread until stopped, because
    /// AutoReset defaults to true.
    /// </summary>
    private readonly System.Timers.Timer _disconnectDetectTimer = new System.Timers.Timer(5000);
    /// <summary>
    /// Cleared only by a "connected" or "failed" notice. A "disconnected" arriving before either
    /// leaves it true.
    /// </summary>
    private bool _isFirstNotify = true;

    internal WebRtcBrowserCallback(MirrorWindow window)
    {
        _webRtcWindow = window;
        _webRtcWindow.Closing += WebRtcWindowOnClosing;

        _disconnectDetectTimer.Elapsed += DisconnectDetectTimerOnElapsed;
    }

    private void WebRtcWindowOnClosing(object? sender, CancelEventArgs e)
    {
        _disconnectDetectTimer.Elapsed -= DisconnectDetectTimerOnElapsed;
        _disconnectDetectTimer.Dispose();
    }

    public void SetVideoRatio(double ratio)
    {
        _webRtcWindow.VideoRatio = ratio;
    }

    /// <summary>
    /// An empty or null string becomes an empty AnswerObj, so the window always gets an object
    /// rather than a parse of empty input.
    /// </summary>
    public void SetAnswer(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            _webRtcWindow.InvokeOnSetAnswer(new AnswerObj());
        }
        else
        {
            _webRtcWindow.InvokeOnSetAnswer(JsonConvert.DeserializeObject<AnswerObj>(json));
        }

    }

    /// <summary>
    /// Same rule as SetAnswer. Empty input yields a default content object instead of being parsed.
    /// </summary>
    public void AddCandidate(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            _webRtcWindow.InvokeOnAddCandidate(new GatherCandidatesMessageContent());
        }
        else
        {
            _webRtcWindow.InvokeOnAddCandidate(JsonConvert.DeserializeObject<GatherCandidatesMessageContent>(json));
        }
    }

    public void NotifyConnectionState(string json)
    {
        Log.Info($"[RTC] NotifyConnectionState {json}");
        NotifyConnectionState? notifyConnectionState = JsonConvert.DeserializeObject<NotifyConnectionState>(json);
        if (notifyConnectionState != null)
        {
            // Any connect, first or not, stops a running disconnect timer.
            if (notifyConnectionState.State == "connected")
            {
                _isConnected = true;
                _disconnectDetectTimer.Stop();

                if (_isFirstNotify)
                {
                    _isFirstNotify = false;
                    return;
                }

                return;
            }

            if (notifyConnectionState.State == "failed")
            {
                if (_isFirstNotify)
                {
                    _isFirstNotify = false;
                    return;
                }
                return;
            }
            
            // The first disconnect before any connect or failure only clears the flag. A later one
            // starts the timer, which only a "connected" notice stops.
            if (notifyConnectionState.State == "disconnected")
            {
                _isConnected = false;
                if (_isFirstNotify)
                {
                    return;
                }
                _disconnectDetectTimer.Start();
                return;
            }
        }
    }

    private void DisconnectDetectTimerOnElapsed(object? sender, ElapsedEventArgs e)
    {
        if (_isConnected == false)
        {
            return;
        }
    }
}

/// <summary>
/// JSON shape with a single "sdp" key.
/// </summary>
public class OfferObj
{
    [JsonProperty("sdp")]
    public string Sdp { get; set; }
}

/// <summary>
/// Target of SetAnswer's parse, with the keys "answer" and "candidates".
/// </summary>
public class AnswerObj
{
    [JsonProperty("answer")]
    public string Answer { get; set; }

    [JsonProperty("candidates")]
    public List<string> Candidates { get; set; }
}

/// <summary>
/// Only the state values "connected", "failed" and "disconnected" change anything. Any other value
/// is logged and then ignored.
/// </summary>
public class NotifyConnectionState
{
    [JsonProperty("state")]
    public string State { get; set; }
}
