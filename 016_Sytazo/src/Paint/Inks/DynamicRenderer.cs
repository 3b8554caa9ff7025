/*
 * A WPF stylus plug-in that draws pen, touch and mouse ink as input arrives, then hands each
 * finished stroke to an ink synchronizer. Stylus callbacks feed Down, Move and Up, which keep one
 * StrokeInfo per active touch in a locked list. A stroke is matched by device id and by how near
 * the new points are to its last point, and its rendering is posted to the dispatcher that owns
 * its container visual. Mouse input (device id -1 or 0) instead uses a single MouseStrokeInfo and
 * renders on the calling thread. InkRenderer takes finished point segments from a per-stroke
 * InkStrokeTipBuilder, turns them into StrokeVisuals and redraws the unfinished tip. Init must run
 * before input so Render is set, and the ink synchronizer must be assigned before the first stroke
 * ends, where CollectStrokes passes it the stroke and raises StrokesCollected.
 */
namespace Sytazo.Paint.Inks;

using Sytazo.ComponentModel;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Internal.Ink;
using Sytazo.Paint.Inks.Visual_;
using Sytazo.Paint.Settings;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;

/// <summary>
/// Implements IInkStrokeTipBuilderBuilder itself, so every InkRenderInfo it creates asks this
/// renderer's GetInkStrokeTipBuilder for the tip builder of a new stroke.
/// </summary>
public class DynamicRenderer : StylusPlugIn, DynamicRenderer.IInkStrokeTipBuilderBuilder, IInkDryCanvas
{
    /// <summary>
    /// Created in the constructor only when DebuggingProperties.IsDebug is set; otherwise it stays
    /// null.
    /// </summary>
    [CanBeNull]
    private readonly DebugDynamicRendererLogger? _debugDynamicRendererLogger;

    private readonly bool _isDebugMode;

    private static readonly SolidColorBrush DefaultFillSolidColorBrush = Brushes.Black;

    /// <summary>
    /// IsMouse treats both this value and device id 0 as mouse input, and mouse strokes are built
    /// with this id.
    /// </summary>
    public const int MouseId = -1;

    private bool _isInitializing;

    /// <summary>
    /// Checked only against device id 0 in OnStylusDown, OnStylusMove and OnStylusUp; when false,
    /// those packets return before reaching Down, Move or Up.
    /// </summary>
    public bool AllowsMouseInput { get; set; } = true;

    private SolidColorBrush _fillSolidColorBrush = DefaultFillSolidColorBrush;

    /// <summary>
    /// Holds the strokes currently being drawn by non-mouse devices and serves as its own lock
    /// object, because stylus-thread callbacks and dispatcher callbacks both change it.
    /// </summary>
    private readonly List<StrokeInfo> _strokeInfoList = new(MaxDynamicRenderer);

    /// <summary>
    /// Replaced as a whole on each settings update; a StrokeInfo keeps the instance that was
    /// current when the stroke began, so a stroke in progress keeps its old look.
    /// </summary>
    private DrawingAttributes? _drawingAttributes;

    /// <summary>
    /// Extra thickness factor applied in UpdateInkBoardSettingsInternal after InkScale.
    /// </summary>
    private double _inkThicknessScaleForNormalize = 1.0;

    private InkBoardSettings? _inkBoardSettings;

    private IInkSynchronizer? _inkSynchronizer;

    /// <summary>
    /// At construction _inkBoardSettings is still null, so the defaults (black ink, thickness 3
    /// before scaling) always go through UpdateInkBoardSettingsInternal and _drawingAttributes and
    /// the brush are set before any input.
    /// </summary>
    public DynamicRenderer(InkCanvas inkCanvas)
    {
        this.InkCanvas = inkCanvas;
        if (this._inkBoardSettings is null)
        {
            var inkBoardSettings = new InkBoardSettings() {
                InkColor = DefaultFillSolidColorBrush.Color,
                InkThickness = 3d,
            };
            UpdateInkBoardSettingsInternal(inkBoardSettings);
        }

        this._isDebugMode = DebuggingProperties.IsDebug;
        if (this._isDebugMode)
        {
            this._debugDynamicRendererLogger = new DebugDynamicRendererLogger();
        }
    }

    public bool IsStarted { get; private set; }

    /// <summary>
    /// Stays null until Init assigns it through Render; OnDown, OnMove and OnUp dereference it.
    /// </summary>
    private InkRenderer _render = null!;

    [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
    protected InkRenderer Render
    {
        get => this._render;
        set
        {
            if (!this._isInitializing && DebuggingProperties.IsDebug)
            {
                throw new InvalidOperationException("禁止在初始化调用之前赋值，请在 OnInit 方法里面赋值。仅调试下输出，请找老周");
            }

            this._render = value;
        }
    }

    [SuppressMessage("Roslynator", "CA1003:使用泛型事件处理程序实例")]
    internal event EventHandler StrokesCollected = null!;

    public InkCanvas InkCanvas { get; set; }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Stopping only discards the strokes in progress and their visuals through Rest; it does not
    /// reset IsStarted.
    /// </summary>
    public virtual void Stop()
    {
        Rest();
    }

    private bool IsInitialized => this.IsStarted;

    /// <summary>
    /// Used only as the initial capacity of _strokeInfoList; CreateAndAddStrokeInfo adds without
    /// checking it.
    /// </summary>
    private const int MaxDynamicRenderer = 50;

    /// <summary>
    /// _isInitializing is set first so the Render setter accepts the value; OnInit then runs with
    /// Render already available, and IsStarted becomes true only after both.
    /// </summary>
    public void Init()
    {
        this._isInitializing = true;
        this.Render = this.CreateInkRenderer();
        this.OnInit();
        // 初始化结束
        this.IsStarted = true;
    }

    /// <summary>
    /// Drops every tracked stroke without collecting it, then clears the child visuals of both the
    /// touch and mouse containers on their own dispatchers.
    /// </summary>
    public void Rest()
    {
        lock (this._strokeInfoList)
        {
            this._strokeInfoList.Clear();
        }
        this.MouseStrokeInfo = null;
        this.InkCanvas.RunInTouchDispatcher(visual => visual.Children.Clear());
        this.InkCanvas.RunInMouseDispatcher(visual => visual.Children.Clear());
    }

    [Obsolete("此方法每次都会返回默认的 InkBoardSettings 对象，而非拷贝，实现有误，别用")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public InkBoardSettings CopyInkBoardSettings()
    {
        // Throws until Init has set IsStarted.
        if (!this.IsStarted)
        {
            throw new InvalidOperationException("在启动完成之前禁止修改设置，请调用 Start 方法启动");
        }

        InkBoardSettings inkBoardSettings = new();
        inkBoardSettings.SetBoardSettingsFrom(inkBoardSettings);
        return inkBoardSettings;
    }

    /// <summary>
    /// Virtual hook; the base applies the settings to strokes that start after the call.
    /// </summary>
    public virtual void UpdateInkBoardSettings(InkBoardSettings inkBoardSettings)
    {
        UpdateInkBoardSettingsInternal(inkBoardSettings);
    }

    /// <summary>
    /// Entry for a pen-down packet; a touch device either starts a new StrokeInfo or, if a same-id
    /// stroke near these points is still open, ends that stroke first.
    /// </summary>
    public void Down(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection)
    {
        if (IsMouse(stylusDeviceId))
        {
            this.MouseDown(timestamp, stylusPointCollection);
            return;
        }

        // With isDown, GetStrokeInfo returns only a same-id stroke whose last point is near the
        // new points, and it flags each same-id entry it visits as IsDoubleDown.
        var strokeInfo = GetStrokeInfo(stylusDeviceId, stylusPointCollection, isDown: true);

        if (strokeInfo != null)
        {
            // An Up for this device was already recorded before its Down, so the pair is dropped
            // and no stroke is drawn.
            if (strokeInfo.SeenUp)
            {
                //防止有一些设备可能会迟到，放到这里
                RemoveStrokeInfo(strokeInfo);
                return;
            }

            // The open stroke is ended with an empty point collection so its Up adds no points;
            // the clone keeps the same point description.
            var clone = stylusPointCollection.Clone();
            clone.Clear();
            RaiseUp(stylusDeviceId, timestamp, clone, strokeInfo);
            // The replacement stroke is marked IsDoubleDown, so its own later Up is also raised
            // with no points.
            strokeInfo = this.CreateAndAddStrokeInfo(stylusDeviceId, timestamp);
            strokeInfo.HasDown = true;
            strokeInfo.IsDoubleDown = true;
            strokeInfo.UpdateLastRawPoint(stylusPointCollection);
        }
        else
        {
            strokeInfo = this.CreateAndAddStrokeInfo(stylusDeviceId, timestamp);
            strokeInfo.HasDown = true;
            strokeInfo.UpdateLastRawPoint(stylusPointCollection);
        }

        // Points and timestamp are wrapped before posting, because Run executes the lambda later
        // on the stroke's dispatcher.
        var down = new StylusPointCollectionInfo(strokeInfo,stylusPointCollection, timestamp);
        this.Run(strokeInfo, () => { this.OnDown(down); });
    }

    public void Move(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection)
    {
        if (IsMouse(stylusDeviceId))
        {
            this.MouseMove(timestamp, stylusPointCollection);
            return;
        }

        // With isMove, a lone entry in the list is returned whatever its distance, and when the
        // list holds more, a single far-away same-id stroke may still be returned on the "Stylus
        // Input" thread.
        var strokeInfo = GetStrokeInfo(stylusDeviceId, stylusPointCollection, isMove: true);

        if (strokeInfo == null)
        {
            return;
        }

        // Packets whose timestamp is not after LastTime, and any packet after Up, are ignored.
        if (strokeInfo.IsTimestampAfter(timestamp))
        {
            strokeInfo.UpdateLastRawPoint(stylusPointCollection);
            strokeInfo.MoveCount++;
            var move = new StylusPointCollectionInfo(strokeInfo, stylusPointCollection, timestamp);
            this.Run(strokeInfo, () => { this.OnMove(move); });
            // LastTime advances only after the move is posted, so the next packet is compared
            // against this one.
            strokeInfo.LastTime = timestamp;
        }
    }

    /// <summary>
    /// Entry for a pen-up packet; for touch, it ends the matching stroke or records an Up that
    /// arrived without a Down.
    /// </summary>
    public void Up(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection)
    {
        if (IsMouse(stylusDeviceId))
        {
            this.MouseUp(timestamp, stylusPointCollection);
            return;
        }

        var strokeInfo = GetStrokeInfo(stylusDeviceId, stylusPointCollection);

        if (strokeInfo != null)
        {
            // A second Up for the same stroke is ignored.
            if (strokeInfo.SeenUp)
            {
                //存在上一个点但是Down未发生时，上一个点的Up与它的Down合成一起
                return;
            }

            strokeInfo.SeenUp = true;
            strokeInfo.LastTime = timestamp;
            Debug.Assert(timestamp > strokeInfo.StartTime, "timestamp > down.timestamp");
            // A stroke that began by interrupting another one gets an empty up packet, so its
            // final points are not drawn.
            if (strokeInfo.IsDoubleDown)
            {
                stylusPointCollection = stylusPointCollection.Clone();
                stylusPointCollection.Clear();
            }

            this.RaiseUp(stylusDeviceId, timestamp, stylusPointCollection, strokeInfo);
        }
        else if(IsMouse(stylusDeviceId) == false)
        {
            // No stroke matched, so an entry already marked SeenUp is stored; a Down arriving late
            // for this device finds it and is discarded.
            strokeInfo = this.CreateAndAddStrokeInfo(stylusDeviceId, timestamp);
            strokeInfo.SeenUp = true;
            strokeInfo.UpdateLastRawPoint(stylusPointCollection);
        }
    }

    /// <summary>
    /// Posts OnUp and CollectStrokes together to the stroke's dispatcher, so the final points are
    /// rendered before the stroke goes to the synchronizer.
    /// </summary>
    private void RaiseUp(int stylusDeviceId, int timestamp, StylusPointCollection stylusPointCollection, StrokeInfo strokeInfo)
    {
        var up = new StylusPointCollectionInfo(strokeInfo, stylusPointCollection, timestamp);

        this.Run(strokeInfo, () =>
        {
            // Exceptions from OnUp are caught here so that CollectStrokes still runs for the
            // stroke.
            try
            {
                this.OnUp(up);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }

            this.CollectStrokes(strokeInfo);
        });
        // Removal is synchronous on the calling thread, so later packets from the same device no
        // longer match this stroke even before the posted work has run.
        this.RemoveStrokeInfo(strokeInfo);
    }

    [Conditional("DEBUG")]
    private void LogInkDebugMessage([Localizable(false)] string message)
    {
    }

    [Conditional("DEBUG")]
    private void Trace(string str)
    {
    }

    /// <summary>
    /// Device id 0 counts as mouse here, just like MouseId (-1).
    /// </summary>
    private static bool IsMouse(int id) => id is MouseId or 0;

    /// <summary>
    /// Queues the action at Send priority on the dispatcher of the stroke's container visual and
    /// returns without waiting; exceptions are swallowed, with a debugger break only when a
    /// debugger is attached.
    /// </summary>
    private void Run(StrokeInfo strokeInfo, Action action)
    {
        strokeInfo.InkRenderInfo.Dispatcher.InvokeAsync(() =>
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }, DispatcherPriority.Send);
    }

    /// <summary>
    /// Rethrows on the application's dispatcher through BeginInvoke, so a failure on the stylus
    /// thread surfaces as an unhandled exception of the UI thread; with no current Application,
    /// nothing happens.
    /// </summary>
    private static void ThrowDynamicRendererUnhandledException(string message, Exception exception)
    {
        System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() => throw new DynamicRendererUnhandledException(message, exception)));
    }

    /// <summary>
    /// The one mouse stroke in progress; it is never added to _strokeInfoList, so GetStrokeInfo and
    /// OnStylusLeave do not see it.
    /// </summary>
    [CanBeNull]
    private StrokeInfo? MouseStrokeInfo { get; set; }

    /// <summary>
    /// Mouse strokes skip Run and render synchronously on the thread that delivers the packet.
    /// </summary>
    private void MouseDown(int timestamp, StylusPointCollection stylusPointCollection)
    {
        // The earlier stroke gets a final OnUp with no points, but it is not passed to
        // CollectStrokes.
        if (this.MouseStrokeInfo != null)
        {
            // 收到 MouseDown 包之后还没收到上一个 MouseUp 包，上一个笔画丢失
            this.OnUp(new StylusPointCollectionInfo(this.MouseStrokeInfo, new StylusPointCollection(), timestamp));
        }

        stylusPointCollection = CleanStylusPointDescription(stylusPointCollection);

        // GetContainerVisual(default) passes 0, which IsMouse accepts, so the mouse container is
        // used.
        var strokeInfo = new StrokeInfo(MouseId, this._drawingAttributes!, this._fillSolidColorBrush, timestamp, new InkRenderInfo(this, this.GetContainerVisual(default)));
        var down = new StylusPointCollectionInfo(strokeInfo,stylusPointCollection, timestamp);
        this.OnDown(down);
        this.MouseStrokeInfo = strokeInfo;
    }

    /// <summary>
    /// Moves without a preceding MouseDown are ignored.
    /// </summary>
    private void MouseMove(int timestamp, StylusPointCollection stylusPointCollection)
    {
        var strokeInfo = this.MouseStrokeInfo;
        if (strokeInfo != null)
        {
            stylusPointCollection = CleanStylusPointDescription(stylusPointCollection);
            var move = new StylusPointCollectionInfo(strokeInfo,stylusPointCollection, timestamp);
            this.OnMove(move);
        }
    }

    /// <summary>
    /// MouseStrokeInfo is cleared before CollectStrokes, so a handler of StrokesCollected sees no
    /// stroke in progress.
    /// </summary>
    private void MouseUp(int timestamp, StylusPointCollection stylusPointCollection)
    {
        var strokeInfo = this.MouseStrokeInfo;
        if (strokeInfo != null)
        {
            stylusPointCollection = CleanStylusPointDescription(stylusPointCollection);
            var up = new StylusPointCollectionInfo(strokeInfo,stylusPointCollection, timestamp);
            this.OnUp(up);
            this.MouseStrokeInfo = null;

            this.CollectStrokes(strokeInfo);
        }
    }

    /// <summary>
    /// Rebuilds each point from X, Y and PressureFactor only, dropping any extra properties in the
    /// incoming description, so all mouse points share one plain layout.
    /// </summary>
    private StylusPointCollection CleanStylusPointDescription(StylusPointCollection stylusPointCollection)
    {
        StylusPointCollection resultStylus = new StylusPointCollection(stylusPointCollection.Count);
        foreach (var point in stylusPointCollection)
        {
            StylusPoint result = new StylusPoint(point.X, point.Y, point.PressureFactor);
            resultStylus.Add(result);
        }

        return resultStylus;
    }

    /// <summary>
    /// Must be set before any stroke ends, since CollectStrokes dereferences it with the
    /// null-forgiving operator.
    /// </summary>
    IInkSynchronizer? IInkDryCanvas.InkSynchronizer
    {
        get => this._inkSynchronizer;
        set => this._inkSynchronizer = value;
    }

    [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
    public virtual InkStrokeTipBuilder GetInkStrokeTipBuilder() => new HardPenInkStrokeTipBuilder();

    [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
    protected DrawingAttributes DrawingAttributes
    {
        get => this._drawingAttributes!;
        set => this._drawingAttributes = value;
    }

    [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
    protected InkBoardSettings InkBoardSettings => this._inkBoardSettings!;

    /// <summary>
    /// Captures the current attributes and brush, and the container visual picked for this device,
    /// then registers the stroke under the list lock.
    /// </summary>
    private StrokeInfo CreateAndAddStrokeInfo(int stylusDeviceId, int timestamp)
    {
        var strokeInfo = new StrokeInfo(stylusDeviceId, this.DrawingAttributes, this._fillSolidColorBrush, timestamp, new InkRenderInfo(this, this.GetContainerVisual(stylusDeviceId)));
        lock (this._strokeInfoList)
        {
            this._strokeInfoList.Add(strokeInfo);
        }
        return strokeInfo;
    }

    [CanBeNull]
    private StrokeInfo? GetStrokeInfo(int stylusDeviceId, [CanBeNull] StylusPointCollection? stylusPointCollection, bool isDown = false, bool isMove = false)
    {
        StrokeInfo? tempStrokeInfo = null;
        bool isRepeat = false;
        lock (this._strokeInfoList)
        {
            for (int i = 0; i < this._strokeInfoList.Count; i++)
            {
                var strokeInfo = this._strokeInfoList[i];
                if (strokeInfo?.StylusDeviceId == stylusDeviceId)
                {
                    if (isDown)
                    {
                        // Every same-id entry visited is flagged, including one returned a moment
                        // later; Down relies on this to mark the interrupted stroke.
                        strokeInfo.IsDoubleDown = true;
                    }

                    // 不判断位置
                    if (stylusPointCollection is null)
                    {
                        return strokeInfo;
                    }

                    // With only one stroke in progress a move needs no distance test.
                    if (isMove && this._strokeInfoList.Count == 1)
                    {
                        return strokeInfo;
                    }

                    // 判断位置
                    if (!strokeInfo.IsLongDistancePoint(stylusPointCollection))
                    {
                        return strokeInfo;
                    }

                    // 暂存
                    if (tempStrokeInfo is not null)
                    {
                        isRepeat = true;
                    }

                    tempStrokeInfo = strokeInfo;
                }
            }
        }

        // A down with only far matches yields null, so Down starts a new stroke.
        if (isDown)
        {
            return null;
        }

        // The far-match fallback is used only on the thread named "Stylus Input"; on any other
        // thread only near matches are returned.
        if (!string.Equals(Thread.CurrentThread.Name, "Stylus Input", StringComparison.Ordinal))
        {
            return null;
        }

        // 往往最后抬笔的偏离点会找不到点，必须强行补上
        if (isMove)
        {
            if (tempStrokeInfo is null)
            {
                return null;
            }

            if (!isRepeat)
            {
                // A move adopts a far stroke only when it is the single same-id candidate; two or
                // more far candidates give null, and the move is dropped.
                return tempStrokeInfo;
            }
        }

        // An Up never takes the far-match fallback, so with only far matches Up records a fresh
        // entry that is already marked SeenUp.
        return null;
    }

    /// <summary>
    /// Null is accepted, so a failed lookup can be passed in directly.
    /// </summary>
    private void RemoveStrokeInfo(StrokeInfo? strokeInfo)
    {
        if (strokeInfo is null)
        {
            return;
        }

        lock (this._strokeInfoList)
        {
            this._strokeInfoList.Remove(strokeInfo);
        }
    }

    /// <summary>
    /// Runs on the stroke's dispatcher when reached through RaiseUp, and synchronously on the input
    /// thread for mouse strokes.
    /// </summary>
    private void CollectStrokes(StrokeInfo strokeInfo)
    {
        this._inkSynchronizer!.AddRawStroke(strokeInfo);
        this.OnStrokesCollected();
    }

    /// <summary>
    ///     根据传入的<paramref name="scale" />调整画笔大小。
    /// </summary>
    /// <param name="scale">大小系数</param>
    public void UpdateInkThicknessScaleForNormalize(double scale)
    {
        // Only stored; it affects the ink once the next UpdateInkBoardSettings call passes through
        // UpdateInkBoardSettingsInternal.
        this._inkThicknessScaleForNormalize = scale;
    }

    /// <summary>
    /// Merges the incoming settings into the stored ones, then derives thickness as incoming
    /// thickness × InkScale × _inkThicknessScaleForNormalize; for example, 3 with InkScale 1 and a
    /// normalize scale of 2 gives width and height 6.
    /// </summary>
    private void UpdateInkBoardSettingsInternal(InkBoardSettings inkBoardSettings)
    {
        this._inkBoardSettings ??= new InkBoardSettings();
        this._inkBoardSettings.UpdateBoardSettings(inkBoardSettings);
        this._inkBoardSettings.InkThickness = inkBoardSettings.InkThickness * inkBoardSettings.InkScale;
        this._inkBoardSettings.InkThickness *= this._inkThicknessScaleForNormalize;

        this._drawingAttributes = this.UpdateDrawingAttributes(this._inkBoardSettings);
        // The brush is taken from the incoming settings' InkColor rather than from the merged
        // copy.
        this._fillSolidColorBrush = this.UpdateInkColor(inkBoardSettings);
    }

    /// <summary>
    /// Virtual so subclasses can change pen shape; the base uses a round, pressure-sensitive tip
    /// without curve fitting, with width and height both equal to the scaled thickness.
    /// </summary>
    protected virtual DrawingAttributes UpdateDrawingAttributes(InkBoardSettings inkBoardSettings)
    {
        return new DrawingAttributes {
            // Default values.
            FitToCurve = false,
            IgnorePressure = false,
            StylusTip = StylusTip.Ellipse,
            // End default values.
            Color = inkBoardSettings.InkColor,
            Width = inkBoardSettings.InkThickness,
            Height = inkBoardSettings.InkThickness,
        };
    }

    protected virtual SolidColorBrush UpdateInkColor(InkBoardSettings inkBoardSettings)
    {
        // Freezing lets the brush be used by visuals rendered on other dispatcher threads, which
        // Run posts to.
        var brush = new SolidColorBrush(inkBoardSettings.InkColor);
        brush.Freeze();
        return brush;
    }

    /// <summary>
    /// Draws the collection as a full WPF Stroke with the current attributes into a new
    /// DrawingVisual that is appended to the given container.
    /// </summary>
    private void UseStrokeToDraw(StylusPointCollectionInfo stylusPointCollectionInfo, ContainerVisual visual)
    {
        //绘制点的时候用粗细相同的Stroke计算来增加笔迹，避免粗细不一样的点连在一起
        var stroke = new Stroke(stylusPointCollectionInfo.StylusPlugInCollection, this._drawingAttributes!);
        var dv = new DrawingVisual();
        using (var dc = dv.RenderOpen())
        {
            stroke.Draw(dc);
        }

        visual.Children.Add(dv);
    }

    /// <summary>
    /// Called by Init after Render is assigned; it is the place where Render may be replaced.
    /// </summary>
    protected virtual void OnInit()
    {
    }

    protected override void OnStylusDown(RawStylusInput rawStylusInput)
    {
        try
        {
            // Device id 0 is treated as mouse here; MouseId (-1) packets are not filtered by
            // AllowsMouseInput.
            if (rawStylusInput.StylusDeviceId == 0 && !this.AllowsMouseInput)
            {
                return;
            }
            this.Down(rawStylusInput.StylusDeviceId, rawStylusInput.Timestamp, rawStylusInput.GetStylusPoints());
            // The device id is passed as callback data so OnStylusDownProcessed can find the
            // stroke when WPF reports that the target was not verified.
            rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);
            base.OnStylusDown(rawStylusInput);
        }
        catch (Exception e)
        {
            // Exceptions are redirected to the UI dispatcher instead of escaping on the stylus
            // input thread.
            ThrowDynamicRendererUnhandledException(nameof(this.OnStylusDown), e);
        }
    }

    protected override void OnStylusMove(RawStylusInput rawStylusInput)
    {
        try
        {
            if (rawStylusInput.StylusDeviceId == 0 && !this.AllowsMouseInput)
            {
                return;
            }
            this.Move(rawStylusInput.StylusDeviceId, rawStylusInput.Timestamp, rawStylusInput.GetStylusPoints());
            base.OnStylusMove(rawStylusInput);
        }
        catch (Exception e)
        {
            DynamicRenderer.ThrowDynamicRendererUnhandledException(nameof(this.OnStylusMove), e);
        }
    }

    protected override void OnStylusUp(RawStylusInput rawStylusInput)
    {
        try
        {
            if (rawStylusInput.StylusDeviceId == 0 && !this.AllowsMouseInput)
            {
                return;
            }
            this.Up(rawStylusInput.StylusDeviceId, rawStylusInput.Timestamp, rawStylusInput.GetStylusPoints());
            rawStylusInput.NotifyWhenProcessed(rawStylusInput.StylusDeviceId);
            base.OnStylusUp(rawStylusInput);
        }
        catch (Exception e)
        {
            ThrowDynamicRendererUnhandledException(nameof(this.OnStylusUp), e);
        }
    }

    /// <summary>
    /// A pen-down creates the stroke's tip builder and tip visual, then renders the first packet.
    /// </summary>
    protected virtual void OnDown(StylusPointCollectionInfo stylusPointCollectionInfo) => this.Render.InitStrokeTipBuilder(stylusPointCollectionInfo);

    /// <summary>
    /// Move and up packets take the same rendering path.
    /// </summary>
    protected virtual void OnMove(StylusPointCollectionInfo stylusPointCollectionInfo) => this.Render.RenderPackets(stylusPointCollectionInfo);

    protected virtual void OnUp(StylusPointCollectionInfo stylusPointCollectionInfo) => this.Render.RenderPackets(stylusPointCollectionInfo);

    /// <summary>
    /// Mouse strokes use the mouse container; touch strokes use the touch container and may block
    /// the input thread until it exists.
    /// </summary>
    protected virtual ContainerVisual GetContainerVisual(int stylusDeviceId)
    {
        if (IsMouse(stylusDeviceId))
        {
            Debug.Assert(this.InkCanvas.InkFromMouseContainerVisual != null, "this.InkCanvas.InkFromMouseContainerVisual != null");
            return this.InkCanvas.InkFromMouseContainerVisual;
        }

        var containerVisual = this.InkCanvas.InkFromTouchContainerVisual;
        if (containerVisual is null)
        {
            // If the touch container is not built yet, a no-op is queued on the touch dispatcher
            // and this thread waits up to 10 seconds for it to run before reading the container
            // again.
            using var slim = new ManualResetEventSlim();
            this.InkCanvas.RunInTouchDispatcher(() => slim.Set());
            // 等待
            slim.Wait(TimeSpan.FromSeconds(10));
            containerVisual = this.InkCanvas.InkFromTouchContainerVisual;
        }

        Debug.Assert(containerVisual != null, nameof(containerVisual) + " != null");
        return containerVisual;
    }

    [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
    protected virtual InkRenderer CreateInkRenderer() => new();

    /// <summary>
    /// WPF calls this on the UI thread with the device id passed to NotifyWhenProcessed in
    /// OnStylusDown.
    /// </summary>
    protected override void OnStylusDownProcessed(object? callbackData, bool targetVerified)
    {
        try
        {
            // When the down did not land on a verified target, the stroke for that device is
            // dropped.
            if (!targetVerified && callbackData is int stylusDeviceId)
            {
                // 没赋值成功
                if (IsMouse(stylusDeviceId))
                {
                    return;
                }
                // Lookup and removal run under the same lock on the touch dispatcher; the lock is
                // re-entered by GetStrokeInfo and RemoveStrokeInfo, which C# monitors allow.
                this.InkCanvas.RunInTouchDispatcher(() => {
                    StrokeInfo? strokeInfo;
                    lock (this._strokeInfoList)
                    {
                        strokeInfo = this.GetStrokeInfo(stylusDeviceId, null);
                        this.RemoveStrokeInfo(strokeInfo);
                    }

                    if (strokeInfo != null)
                    {

                        // Only the drying visuals of this stroke are taken out of its container,
                        // and the stroke is never collected.
                        var visualList = strokeInfo.InkRenderInfo.ContainerVisual.Children;
                        foreach (var inkDryVisual in InkRenderVisual.GetInkRenderDryingDrawVisual(strokeInfo.InkRenderInfo))
                        {
                            visualList.Remove(inkDryVisual);
                        }
                    }
                });
            }

            base.OnStylusDownProcessed(callbackData, targetVerified);
        }
        catch (Exception e)
        {
            ThrowDynamicRendererUnhandledException(nameof(this.OnStylusDownProcessed), e);
        }
    }

    protected override void OnStylusMoveProcessed(object? callbackData, bool targetVerified)
    {
        base.OnStylusMoveProcessed(callbackData, targetVerified);
    }

    protected override void OnStylusUpProcessed(object? callbackData, bool targetVerified)
    {
        base.OnStylusUpProcessed(callbackData, targetVerified);
    }

    /// <summary>
    /// When the stylus leaves, every stroke still in progress is flushed: the list is copied and
    /// emptied, and each stroke is sent to the synchronizer or turned into a drying visual.
    /// </summary>
    protected override void OnStylusLeave(RawStylusInput rawStylusInput, bool confirmed)
    {
        try
        {
            // This count is read outside the lock; the copy below is taken under the lock.
            if (this._strokeInfoList.Count > 0)
            {
                StringBuilder log = new();
                List<StrokeInfo>? strokeInfoList = null;
                try
                {
                    // The list is copied and cleared under its lock, so no other thread changes it
                    // meanwhile.
                    lock (this._strokeInfoList)
                    {
                        strokeInfoList = this._strokeInfoList.ToList();
                        this._strokeInfoList.Clear();
                    }
                }
                catch (InvalidOperationException)
                {
                    // 出发线程
                    return;
                }

                Trace($"OnStylusLeave!! Id={rawStylusInput.StylusDeviceId} strokeInfoList.Count={this._strokeInfoList.Count}");

                foreach (var strokeInfo in strokeInfoList!)
                {
                    if (strokeInfo == null)
                    {
                        if (DebuggingProperties.IsDebug)
                        {
                            throw new ArgumentException("strokeInfo 为空请将老周叫过来");
                        }
                        continue;
                    }

                    // Marks the stroke as ended by losing capture rather than by a normal Up.
                    strokeInfo.LostCapture = true;
                    var inkRender = strokeInfo.InkRenderInfo;

                    if (inkRender == null)
                    {
                        OnStylusLeave_Log("inkRender 为空");
                        continue;
                    }

                    // Strokes that already produced segment visuals go to the synchronizer as raw
                    // strokes.
                    if (inkRender.StrokeVisualList.Count > 0)
                    {
                        TryCollectRawStrokes(strokeInfo);
                        continue;
                    }

                    // Strokes with no segment visuals yet are handed to the InkCanvas as a drying
                    // visual made from their container and drying draw visuals.
                    TryCollectMouseStrokes(inkRender);

                    void OnStylusLeave_Log(string str)
                    {
                        log.Append($"OnStylusLeave {str}\r\n");
                    }

                    void TryCollectRawStrokes(StrokeInfo strokeInfo)
                    {
                        var inkSynchronizer = this._inkSynchronizer;
                        if (inkSynchronizer == null)
                        {
                            OnStylusLeave_Log("_inkSynchronizer 为空");
                            return;
                        }

                        inkSynchronizer.AddRawStroke(strokeInfo);
                    }

                    void TryCollectMouseStrokes(InkRenderInfo inkRender)
                    {
                        var drawVisual = new DryingDrawingVisual(inkRender.ContainerVisual, InkRenderVisual.GetInkRenderDryingDrawVisual(inkRender));

                        var inkCanvas = this.InkCanvas;
                        if (inkCanvas == null)
                        {
                            OnStylusLeave_Log("inkCanvas 为空");
                            return;
                        }

                        inkCanvas.AddDryingDrawingVisualList(drawVisual);
                    }
                }

                // Raised once for the whole batch, on the touch dispatcher.
                this.InkCanvas?.RunInTouchDispatcher(this.OnStrokesCollected);
                // Problems gathered by the local log helper are written as one error entry, and in
                // debug builds they are also thrown.
                if (log.Length > 0)
                {
                    InkTracer.LogTracer.Error(log.ToString());
                    if (DebuggingProperties.IsDebug)
                    {
                        throw new ArgumentNullException(log.ToString());
                    }
                }
            }

            base.OnStylusLeave(rawStylusInput, confirmed);
        }
        catch (Exception e)
        {
            DynamicRenderer.ThrowDynamicRendererUnhandledException(nameof(this.OnStylusLeave), e);
        }
    }

    /// <summary>
    /// Event handlers run on whichever thread calls this.
    /// </summary>
    protected void OnStrokesCollected()
    {
        this.StrokesCollected?.Invoke(this, EventArgs.Empty);
    }

    #region Substitute

    //https://github.com/dotnet/wpf/issues/555
    /// <summary>Class that logs debug messages asynchronously</summary>
    private class DebugDynamicRendererLogger
    {
        /// <summary>Log message queue</summary>
        private readonly Sytazo.Threading.AsyncQueue<string>? _logMessage;

        [Conditional("DEBUG")]
        public void LogDown(int stylusDeviceId, StylusPointCollection stylusPointCollection)
        {
        }

        [Conditional("DEBUG")]
        public void LogMove(int stylusDeviceId, StylusPointCollection stylusPointCollection)
        {
        }

        [Conditional("DEBUG")]
        public void LogUp(int stylusDeviceId, StylusPointCollection stylusPointCollection)
        {
        }

        [Conditional("DEBUG")]
        public void LogWarning(string message)
        {
        }

        [Conditional("DEBUG")]
        private void LogMessage(string message)
        {
            // Each queued message is prefixed with the current thread's name and managed id.
            this._logMessage?.Enqueue(this.GetThreadMessage() + message);
        }

        private string GetThreadMessage()
        {
            return $"[{Thread.CurrentThread.Name}({Thread.CurrentThread.ManagedThreadId})]";
        }

        /// <summary>
        /// Formats a point with at most two decimals, or "(NaN,NaN)" for an empty collection.
        /// </summary>
        private string ToPointMessage(StylusPointCollection stylusPointCollection)
        {
            if (stylusPointCollection.Count > 0)
            {
                var lastStylusPoint = stylusPointCollection[0];
                return $"({lastStylusPoint.X:#.##},{lastStylusPoint.Y:#.##})";
            }

            return "(NaN,NaN)";
        }

        /// <summary>
        /// Writes to a fixed-name log file on the desktop, beginning with a header that holds the
        /// process id, then writes and flushes queued messages one at a time until the separator
        /// line is dequeued.
        /// </summary>
        private async Task WriteLog()
        {
            //Figure out path of debug log file
            var logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Paint.Ink.log");

            // FileShare.Read lets other readers open the log while it is being written.
            using (var stream = new FileStream(logPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
            using (var writer = new StreamWriter(stream, Encoding.UTF8, 1024, true))
            {
                await writer.WriteLineAsync("================");
                await writer.WriteLineAsync($"PID: {GetProcessId()}");
                await writer.WriteLineAsync("================");
                await writer.FlushAsync();
                //Start/stop log marker check
                while (true)
                {
                    var message = await this._logMessage!.DequeueAsync();
                    await writer.WriteLineAsync(message);
                    await writer.FlushAsync();
                    // The separator line both frames the header and ends the loop, so enqueuing it
                    // stops the writer.
                    if (message == "================")
                    {
                        break;
                    }
                }
            }
        }

        internal static int GetProcessId()
        {
            // The Process object is disposed right after its Id is read.
            using var p = Process.GetCurrentProcess();
            return p.Id;
        }
    }

    #endregion

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("此接口毫无作用，请不要再次使用")]
    public interface IInkStrokeTipBuilder
    {
        [Obsolete("此方法毫无作用，请不要再次使用")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        DrawingVisual GetBuildingStroke();
    }

    /// <summary>
    /// Supplies a fresh tip builder per stroke; InkRenderInfo holds one and
    /// InkRenderer.InitStrokeTipBuilder calls it.
    /// </summary>
    public interface IInkStrokeTipBuilderBuilder
    {
        InkStrokeTipBuilder GetInkStrokeTipBuilder();
    }

    /// <summary>
    /// Buffers incoming points and emits them in fixed segments, keeping the newest points as the
    /// still-changing stroke tip.
    /// </summary>
    public class HardPenInkStrokeTipBuilder : InkStrokeTipBuilder
    {
        private StylusPointCollection? _stylusPointCollection;

        private StylusPointQueue? _stylusPointQueue;

        /// <summary>
        /// The first point only creates the queue; after that, each time 16 points are buffered the
        /// arriving point first releases a segment. For example, with p1..p16 queued and p17
        /// arriving, the segment is p1..p8 plus p9 (9 points), and the queue keeps p9..p17.
        /// </summary>
        public override StylusPointCollection? AddPoint(StylusPoint stylusPoint, int timestamp = -1)
        {
            if (this._stylusPointQueue is null)
            {
                this._stylusPointQueue = new StylusPointQueue(18);
                this._stylusPointQueue.Enqueue(stylusPoint);
                return null;
            }

            StylusPointCollection? stroke = null;
            // After the first release the queue holds 9 points, so the next segment comes out once
            // 7 more points have arrived.
            if (this._stylusPointQueue.Count == 16)
            {
                stroke = new StylusPointCollection(stylusPoint.Description);
                for (int i = 0; i < 8; i++)
                {
                    stroke.Add(this._stylusPointQueue.Dequeue());
                }

                // The point after the dequeued eight is copied but left in the queue, so
                // consecutive segments share an end point and join without a gap.
                stroke.Add(this._stylusPointQueue[0]);
            }

            this._stylusPointQueue.Enqueue(stylusPoint);

            return stroke;
        }

        /// <summary>
        /// Refills one reused collection with the points still in the queue, so callers should not
        /// keep the returned collection across calls.
        /// </summary>
        public override StylusPointCollection? StrokeTipCollection
        {
            get
            {
                if (this._stylusPointQueue is null || this._stylusPointQueue.Count == 0)
                {
                    return null;
                }

                // Created once per builder with capacity 18, matching the queue size.
                this._stylusPointCollection ??= new StylusPointCollection(this._stylusPointQueue[0].Description, 18);

                var collection = this._stylusPointCollection;
                this._stylusPointQueue.CopyToStylusPointCollection(collection);
                return collection;
            }
        }

        /// <summary>
        /// Skips drawing while no points are buffered.
        /// </summary>
        public override void Redraw()
        {
            if (this._stylusPointQueue is null || this._stylusPointQueue.Count == 0)
            {
                return;
            }

            base.Redraw();
        }
    }

    /// <summary>
    /// Turns point packets into visuals; a subclass is routed through OnRenderPackets and may also
    /// supply its own StrokeVisual.
    /// </summary>
    public class InkRenderer
    {
        private readonly bool _shouldUseCustomStrokeVisualCreator;

        private readonly bool _shouldCallVirtualMethod;

        public InkRenderer()
        {
            // Both flags are true for any subclass and false for the base class, so the virtual
            // calls cost nothing unless the class is derived.
            this._shouldUseCustomStrokeVisualCreator = this._shouldCallVirtualMethod = this.GetType() != typeof(InkRenderer);
        }

        /// <summary>
        /// Sets up per-stroke rendering: Brush and DrawingAttributes must be set before
        /// CreateStroke, which reads them to build the tip visual.
        /// </summary>
        public void InitStrokeTipBuilder(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            var strokeInfo = stylusPointCollectionInfo.StrokeInfo;
            var inkRenderInfo = strokeInfo.InkRenderInfo;
            var strokeTipBuilder = inkRenderInfo.InkStrokeTipBuilderBuilder.GetInkStrokeTipBuilder();
            strokeTipBuilder.Brush = strokeInfo.FillSolidColorBrush;
            strokeTipBuilder.DrawingAttributes = strokeInfo.DrawingAttributes;
            inkRenderInfo.StrokeTipBuilder = strokeTipBuilder;
            var containerVisual = inkRenderInfo.ContainerVisual;
            var strokeTipVisual = inkRenderInfo.StrokeTipBuilder.CreateStroke();
            containerVisual.Children.Add(strokeTipVisual);
            // The tip visual is recorded on StrokeVisualList as well as added to the container.
            inkRenderInfo.StrokeVisualList.StrokeTipVisual = strokeTipVisual;
            // The down packet's points are rendered immediately as the start of the stroke.
            this.RenderPackets(stylusPointCollectionInfo, true);
        }

        /// <summary>
        /// canCallVirtualMethod set to false forces the built-in path; the base OnRenderPackets
        /// uses this to avoid calling itself again.
        /// </summary>
        public void RenderPackets(StylusPointCollectionInfo stylusPointCollectionInfo, bool isStartPoint = false, bool canCallVirtualMethod = true)
        {
            if (this._shouldCallVirtualMethod && canCallVirtualMethod)
            {
                this.OnRenderPackets(stylusPointCollectionInfo, isStartPoint);
            }
            else
            {
                var strokeInfo = stylusPointCollectionInfo.StrokeInfo;
                var inkRenderInfo = strokeInfo.InkRenderInfo;
                foreach (var stylusPoint in stylusPointCollectionInfo.StylusPlugInCollection)
                {
                    // Each point goes into the tip builder; a non-null result is a finished
                    // segment that becomes its own StrokeVisual.
                    var stylusPointCollection = inkRenderInfo.StrokeTipBuilder!.AddPoint(stylusPoint, stylusPointCollectionInfo.Timestamp);
                    if (stylusPointCollection is not null)
                    {
                        Visual_.StrokeVisual strokeVisual;
                        if (this._shouldUseCustomStrokeVisualCreator)
                        {
                            strokeVisual = this.CreateStrokeVisual(strokeInfo, stylusPointCollection);
                        }
                        else
                        {
                            strokeVisual = new Visual_.StrokeVisual(strokeInfo.FillSolidColorBrush, strokeInfo.DrawingAttributes, stylusPointCollection);
                        }

                        inkRenderInfo.ContainerVisual.Children.Add(strokeVisual);
                        // Segment visuals are appended both to the container for display and to
                        // StrokeVisualList, which OnStylusLeave checks to decide how to flush the
                        // stroke.
                        inkRenderInfo.StrokeVisualList.AddLast(strokeVisual);
                        strokeVisual.Redraw();
                    }
                }

                // After the packet, the tip is redrawn from the points still buffered in the
                // builder.
                inkRenderInfo.StrokeTipBuilder!.Redraw();
            }
        }

        /// <summary>
        /// Overrides can add behaviour and then call this base, which runs the built-in rendering.
        /// </summary>
        protected virtual void OnRenderPackets(StylusPointCollectionInfo stylusPointCollectionInfo, bool isStartPoint = false)
        {
            this.RenderPackets(stylusPointCollectionInfo, isStartPoint, false);
        }

        /// <summary>
        /// Renders the packet the same way as RenderPackets with default arguments.
        /// </summary>
        public void CleanStrokeTipBuilder(StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            this.RenderPackets(stylusPointCollectionInfo);
        }

        /// <summary>
        /// Used only when the renderer is a subclass; the base builds the same StrokeVisual as the
        /// built-in path.
        /// </summary>
        protected virtual Visual_.StrokeVisual CreateStrokeVisual(StrokeInfo strokeInfo, StylusPointCollection stylusPointCollection)
        {
            return new Visual_.StrokeVisual(strokeInfo.FillSolidColorBrush, strokeInfo.DrawingAttributes, stylusPointCollection);
        }
    }

    /// <summary>
    /// Per-stroke rendering state: target container, tip builder, drawn segment visuals, and the
    /// dispatcher on which Run executes the stroke's work.
    /// </summary>
    public class InkRenderInfo
    {
        private InkStrokeTipBuilder? _strokeTipBuilder;

        /// <exception cref="ArgumentNullException"></exception>
        public InkRenderInfo(IInkStrokeTipBuilderBuilder inkStrokeTipBuilderBuilder, ContainerVisual containerVisual)
        {
            InkStrokeTipBuilderBuilder = inkStrokeTipBuilderBuilder ?? throw new ArgumentNullException(nameof(inkStrokeTipBuilderBuilder));
            ContainerVisual = containerVisual ?? throw new ArgumentNullException(nameof(containerVisual));
            // The dispatcher is taken from the container visual, so all rendering of a stroke runs
            // on the thread that owns its container.
            Dispatcher = containerVisual.Dispatcher;
        }

        public StrokeVisualList StrokeVisualList { get; } = new();

        public ContainerVisual ContainerVisual { get; }

        [CanBeNull]
        public InkStrokeTipBuilder? StrokeTipBuilder
        {
            get => this._strokeTipBuilder;
            set => this._strokeTipBuilder = value;
        }

        public IInkStrokeTipBuilderBuilder InkStrokeTipBuilderBuilder { get; }

        public Dispatcher Dispatcher { get; set; }
    }

    /// <summary>
    /// Base for tip builders: AddPoint releases finished segments, StrokeTipCollection exposes the
    /// unfinished tip, and the tip visual redraws from it.
    /// </summary>
    public abstract class InkStrokeTipBuilder : IInkStrokeTipBuilder
    {
        public const int RearPointCount = 8;

        [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
        public abstract StylusPointCollection? AddPoint(StylusPoint stylusPoint, int timestamp = -1);

        [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
        public abstract StylusPointCollection? StrokeTipCollection { get; }

        /// <summary>
        /// Null until CreateStroke runs, so Redraw must not be called before CreateStroke.
        /// </summary>
        protected StrokeTipVisual BuildingStroke { get; set; } = null!;

        [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
        public virtual DrawingVisual CreateStroke()
        {
            this.BuildingStroke = new StrokeTipVisual(this.Brush, this.DrawingAttributes);
            return this.BuildingStroke;
        }

        [SuppressMessage("Usage", "CA2214:请勿调用可重写的方法", Justification = "<挂起>")]
        public virtual void Redraw()
        {
            this.BuildingStroke.Redraw(this.StrokeTipCollection);
        }

        public DrawingAttributes DrawingAttributes { get; set; } = null!;

        public SolidColorBrush Brush { get; set; } = null!;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("此方法毫无作用，请不要再次使用")]
        public DrawingVisual? GetBuildingStroke()
        {
            return this.BuildingStroke;
        }
    }

    /// <summary>
    /// Per-stroke state shared by the input thread and the stroke's dispatcher: device id, timing,
    /// last raw point and up/down flags used for matching and discarding.
    /// </summary>
    public class StrokeInfo
    {
        public StrokeInfo(int stylusDeviceId, DrawingAttributes drawingAttributes, SolidColorBrush fillSolidColorBrush, int startTime, InkRenderInfo inkRenderInfo)
        {
            this.StylusDeviceId = stylusDeviceId;
            this.DrawingAttributes = drawingAttributes ?? throw new ArgumentNullException(nameof(drawingAttributes));
            this.FillSolidColorBrush = fillSolidColorBrush ?? throw new ArgumentNullException(nameof(fillSolidColorBrush));
            this.StartTime = startTime;
            this.LastTime = startTime;
            this.StrokeNodeIterator = new StrokeNodeIterator(drawingAttributes);
            // 创建笔记后断言不会为空
            this.InkRenderInfo = inkRenderInfo ?? throw new ArgumentNullException(nameof(inkRenderInfo));
        }

        public bool SeenUp { get; set; }

        public bool HasDown { get; set; }

        //判断画笔是否异常，并且丢弃
        public bool IsException => this.IsDoubleDown || (this.SeenUp && !this.HasDown);

        public bool IsDoubleDown { get; set; }

        public int MoveCount { get; set; }

        /// <summary>
        /// NaN until a point is recorded; NaN distances compare false, so such a stroke is never
        /// "long distance".
        /// </summary>
        internal Point LastRawPoint { get; private set; } = new (double.NaN, double.NaN);

        /// <summary>
        /// Only the last point of a non-empty collection is kept; an empty packet leaves the
        /// previous point in place.
        /// </summary>
        public void UpdateLastRawPoint(StylusPointCollection stylusPointCollection)
        {
            if (stylusPointCollection.Count > 0)
            {
                this.LastRawPoint = stylusPointCollection[^1].ToPoint();
            }
        }

        /// <summary>
        /// Compares the first new point with the last recorded one; an empty collection counts as
        /// near.
        /// </summary>
        public bool IsLongDistancePoint(StylusPointCollection stylusPointCollection)
        {
            if (stylusPointCollection.Count > 0)
            {
                var stylusPoint = stylusPointCollection[0].ToPoint();
                // The threshold is a squared distance: last (0,0) and new (15,15) give 450, which
                // is near, while (16,15) gives 481, which is far (about 21.2 units).
                return (this.LastRawPoint - stylusPoint).LengthSquared > 450;
            }

            return false;
        }

        public bool LostCapture { get; set; }

        public int StylusDeviceId { get; }

        public DrawingAttributes DrawingAttributes { get; }

        public SolidColorBrush FillSolidColorBrush { get; }

        public int StartTime { get; }

        public int LastTime { get; set; }

        internal StrokeNodeIterator StrokeNodeIterator { get; set; }

        public InkRenderInfo InkRenderInfo { get; }

        /// <summary>
        /// Rejects everything after Up; otherwise accepts timestamps not earlier than LastTime, and
        /// a negative timestamp after a positive LastTime, which covers the int counter wrapping
        /// past int.MaxValue.
        /// </summary>
        public bool IsTimestampAfter(int timestamp)
        {
            if (this.SeenUp)
            {
                return false;
            }

            if (this.LastTime >= this.StartTime)
            {
                if (timestamp >= this.LastTime)
                {
                    return true;
                }

                if (this.LastTime > 0 && timestamp < 0)
                {
                    return true;
                }

                return false;
            }

            // Once LastTime has wrapped below StartTime, only timestamps between LastTime and
            // StartTime are accepted; for example, with StartTime 2147483640 and LastTime
            // -2147483645, a timestamp of -2147483600 passes.
            return timestamp >= this.LastTime && timestamp <= this.StartTime;
        }
    }

    /// <summary>
    /// Carries one packet's points and timestamp together with their stroke, so posted work reads
    /// values captured at the time of input.
    /// </summary>
    public class StylusPointCollectionInfo
    {
        public StylusPointCollectionInfo(StrokeInfo strokeInfo ,StylusPointCollection stylusPoints, int timestamp)
        {
            StrokeInfo = strokeInfo ?? throw new ArgumentNullException(nameof(strokeInfo));
            this.StylusPlugInCollection = stylusPoints ?? throw new ArgumentNullException(nameof(stylusPoints));
            this.Timestamp = timestamp;
        }

        public StrokeInfo StrokeInfo { get; }

        public StylusPointCollection StylusPlugInCollection { get; }

        public int Timestamp { get; }
    }
}
