using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Sytazo.IO;
using Sytazo.IxvaVex.WebRtcAssistant.Browser;
using Sytazo.IxvaVex.WebRtcAssistant.Message;
using Sytazo.IxvaVex.WebRtcAssistant.Models;
using Sytazo.IxvaVex.WebRtcAssistant.Resize;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.WebRtcAssistant.UI;

/// <summary>
/// 投屏窗口
/// Its page answers the phone's offer, plays the video and reports through WebRtcBrowserCallback;
/// the floating toolbar comes and goes with the window.
/// </summary>
public class MirrorWindow : Window
{
    private readonly MirrorBrowser _browser = new();
    private readonly ToolBarWindow _toolBarWindow;

    /// <summary>
    /// Scripts given before the page has loaded; they run, in order, once it has.
    /// </summary>
    private readonly List<string> _pendingScripts = new();
    private bool _isPageLoaded;
    private TaskCompletionSource<string> _answerTaskCompletionSource;

    public MirrorWindow(TaskCompletionSource<string> answerTaskCompletionSource)
    {
        _answerTaskCompletionSource = answerTaskCompletionSource;
        Title = "WebRtcMirror";
        Background = Brushes.Black;
        Content = _browser;

        _browser.RegisterJavascriptObject("WebRtcBrowserCallback", new WebRtcBrowserCallback(this));
        _browser.LoadingFinished += Browser_LoadingFinished;
        _browser.Address = new Uri(Path.Combine(Path.GetDirectoryName(typeof(MirrorWindow).Assembly.Location)!, "WebRtcMirror", "mirror.html")).AbsoluteUri;

        _toolBarWindow = new ToolBarWindow(this) { Topmost = true };
        this.OnInitialized(() =>
        {
            MirrorProcessLifeSpan.MirrorWindowLoadedTimeStamp = DateTime.Now.ToString("HH:mm:ss.fff");
            _toolBarWindow.Show();
            UpdateWindowsPosition();
        });
        LocationChanged += (_, _) => UpdateWindowsPosition();
        SizeChanged += (_, _) => UpdateWindowsPosition();
    }

    /// <summary>
    /// A local ICE candidate the page has gathered after its answer.
    /// </summary>
    public event EventHandler<GatherCandidatesMessageContent>? CandidateAdded;

    public bool IsFullScreen { get; private set; }

    /// <summary>
    /// Width over height of the received video, as the page reports it.
    /// </summary>
    public double VideoRatio { get; set; } = 9d / 16;

    public void SetFullScreen()
    {
        WindowStyle = WindowStyle.None;
        WindowState = WindowState.Maximized;
        IsFullScreen = true;
        UpdateWindowsPosition();
    }

    /// <summary>
    /// A framed window two thirds of the work area high, as wide as the video asks, centred.
    /// </summary>
    public void SetNoFullScreen()
    {
        WindowState = WindowState.Normal;
        WindowStyle = WindowStyle.SingleBorderWindow;
        var area = SystemParameters.WorkArea;
        Height = area.Height * 2 / 3;
        Width = Math.Min(Height * VideoRatio, area.Width);
        Left = area.Left + (area.Width - Width) / 2;
        Top = area.Top + (area.Height - Height) / 2;
        IsFullScreen = false;
        UpdateWindowsPosition();
    }

    public void SetHotSpotInfo(string ip, int port)
    {
        Log.Info($"[Mirror] hotspot {ip}:{port}");
        RunScript($"setHotSpotInfo({ToScriptString(ip)}, {port})");
    }

    public void SetIceServer(RtcIceServers iceServers)
    {
        RunScript($"setIceServers({ToScriptString(JsonConvert.SerializeObject(iceServers))})");
    }

    /// <summary>
    /// Hands the phone's offer to the page; its answer completes <paramref name="answerTaskCompletionSource"/>.
    /// </summary>
    public void SetOffer(string offer, TaskCompletionSource<string> answerTaskCompletionSource)
    {
        _answerTaskCompletionSource = answerTaskCompletionSource;
        RunScript($"setOffer({ToScriptString(JsonConvert.SerializeObject(new OfferObj { Sdp = offer }))})");
    }

    /// <summary>
    /// The phone's ICE candidates; called off the UI thread.
    /// </summary>
    public void AddCandidates(GatherCandidatesMessageContent candidates)
    {
        var script = $"addCandidates({ToScriptString(JsonConvert.SerializeObject(candidates))})";
        Dispatcher.InvokeAsync(() => RunScript(script));
    }

    /// <summary>
    /// The page's answer; an empty one completes the start with no answer.
    /// </summary>
    public void InvokeOnSetAnswer(AnswerObj? answer)
    {
        Log.Info($"[Mirror] answer with {answer?.Candidates?.Count ?? 0} candidates");
        _answerTaskCompletionSource.TrySetResult(answer?.Answer!);
    }

    public void InvokeOnAddCandidate(GatherCandidatesMessageContent? candidates)
    {
        if (candidates != null)
        {
            CandidateAdded?.Invoke(this, candidates);
        }
    }

    public Task CloseConnection()
    {
        return Dispatcher.InvokeAsync(() => RunScript("closeConnection()")).Task;
    }

    /// <summary>
    /// The video bytes received so far; -1 when the page can't tell.
    /// </summary>
    public async Task<int> GetReceivedBytes()
    {
        var result = await Dispatcher.InvokeAsync(() => _isPageLoaded ? _browser.EvaluateScriptAsync("getReceivedBytes()") : Task.FromResult<object?>(null)).Task.Unwrap();
        return result is null ? -1 : Convert.ToInt32(result);
    }

    /// <summary>
    /// A phone held sideways sends a wide picture, held upright a tall one; a framed window takes
    /// the new shape.
    /// </summary>
    public void ChangeOrientation(MirrorOrientation orientation)
    {
        Log.Info($"[Mirror] orientation {orientation}");
        bool isLandscape = orientation is MirrorOrientation.Landscape or MirrorOrientation.ReverseLandscape;
        if (isLandscape != VideoRatio > 1)
        {
            VideoRatio = 1 / VideoRatio;
        }
        if (!IsFullScreen)
        {
            SetNoFullScreen();
        }
    }

    public void HideAllWindows()
    {
        _toolBarWindow.Hide();
        Hide();
    }

    /// <summary>
    /// Puts the toolbar at the top centre of the mirror.
    /// </summary>
    public void UpdateWindowsPosition()
    {
        var bounds = WindowState == WindowState.Maximized
            ? new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight)
            : new Rect(Left, Top, Width, Height);
        _toolBarWindow.Left = bounds.Left + (bounds.Width - _toolBarWindow.Width) / 2;
        _toolBarWindow.Top = bounds.Top;
    }

    private void Browser_LoadingFinished(object? sender, EventArgs e)
    {
        Dispatcher.InvokeAsync(() =>
        {
            MirrorProcessLifeSpan.MirrorBrowserLoadedTimeStamp = DateTime.Now.ToString("HH:mm:ss.fff");
            _isPageLoaded = true;
            foreach (var script in _pendingScripts)
            {
                _browser.ExecuteScriptAsync(script);
            }
            _pendingScripts.Clear();
        });
    }

    private void RunScript(string script)
    {
        if (_isPageLoaded)
        {
            _browser.ExecuteScriptAsync(script);
        }
        else
        {
            _pendingScripts.Add(script);
        }
    }

    private static string ToScriptString(string text) => JsonConvert.SerializeObject(text);
}
