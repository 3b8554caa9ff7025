/*
 * Drives pen writing on a board. A pool of WritingDynamicRenderer stylus plug-ins draws live
 * strokes into an InkPresenter hosted in InkPanel, and the device up handler turns the collected
 * points into an Ink element added to the slide. OnSwitchOn must run before OnSwitchOff. It
 * attaches the renderers, reads the slide's InkBoardSettings and watches the board's content scale
 * and offset, which all feed UpdateDynamicRendererDrawingAttributes. The undo entry is recorded
 * later by OnWritingCompleted, delayed for very short mouse strokes so that switching off can
 * still discard them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Media;
using System.Windows.Threading;

using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;
using Sytazo.Windows.Threading;

namespace Sytazo.Paint.Inks
{
    /// <see cref="InputMode"/>
    /// <summary>
    ///     书写模式的处理器。
    /// </summary>
    public class WritingMode : WritingPenMode, IPenMode
    {
        /// <summary>
        ///     最小绘制时间，单位ms，过滤点击操作；
        /// </summary>
        public double MinDrawingTimeInMilliseconds { get; set; } = 100;

        /// <summary>
        ///     贝塞尔插值点阈值；
        /// </summary>
        public double BezierInterpolationThreshold = 3;

        /// <summary>
        ///     用于绘制墨迹的区域。
        /// </summary>
        public Canvas InkPanel { get; set; } = new();

        /// <summary>
        ///     构造函数。
        /// </summary>
        public WritingMode()
        {
            // Entries are added only in OnDeviceUp and taken out by RemoveGestureInk or the
            // delayed completion callback.
            this._shortTimeInks = new List<InkRecorder>();
            // The presenter and the whole renderer pool are built once here; later switch-on and
            // switch-off cycles reuse the same pool.
            this.InitialInkPresenter();
        }

        #region SwitchControl

        /// <see cref="Sytazo.Paint.Framework.InputMode.OnSwitchOn()"/>
        /// <summary>
        ///     切换开启时的事件响应。
        /// </summary>
        protected override void OnSwitchOn()
        {
            // The Contains check stops the panel from being added twice when the mode is switched
            // on repeatedly.
            if (!this.CurrentBoard.ContainsBoardUtilitiesElement(this.InkPanel))
                this.CurrentBoard.AddBoardUtilitiesElement(this.InkPanel);

            base.OnSwitchOn();
            // Settings are read before attaching, so the renderers already carry the slide's
            // thickness, colour and transform when they are enabled.
            this.UpdateSettings();
            this.AttachInkPresenter();

            // The descriptors are stored so OnSwitchOff can unhook the same handlers; any change
            // of content scale or offset recomputes renderer width and transform.
            this._boardContentScaleProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            this._boardContentScaleProperty.AddValueChanged(this.CurrentBoard, this.UpdateBoardConentLocation);
            this._boardContentOffsetProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            this._boardContentOffsetProperty.AddValueChanged(this.CurrentBoard, this.UpdateBoardConentLocation);
            this.CurrentBoard.IsEnabledChanged += this.CurrentBoard_IsEnabledChanged;
        }

        /// <see cref="Sytazo.Paint.Framework.InputMode.OnSwitchOff()"/>
        /// <summary>
        ///     切换关闭时的事件响应。
        /// </summary>
        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            this.CurrentInkBoardSettings.PropertyChanged -= this.State_PropertyChanged;

            // Renderers are disabled first. Then every renderer still holding a WritingContext (a
            // stroke in progress) reports a cancel for its device, and only after that are all of
            // them reset.
            this._inkDynamicRenderers.ForEach(dy => dy.Enabled = false);

            // 若仍在绘制过程中，触发一次抬起事件
            foreach (var inputProcessor in this._inkDynamicRenderers.Where(x => x.WritingContext is not null))
            {
                // No ink element exists yet for an unfinished stroke, hence null.
                this.OnWritingCanceled(inputProcessor.WritingContext!.DeviceId, null);
            }
            this._inkDynamicRenderers.ForEach(dy => dy.Reset());

            this.DetachInkPresenter();
            // Discards mouse strokes still inside the minimum-time window; their pending timer
            // callbacks then find the recorder gone and do nothing.
            this.RemoveGestureInk();

            // These descriptors are assigned only in OnSwitchOn, so switching off relies on a
            // prior switch-on.
            this._boardContentOffsetProperty.RemoveValueChanged(this.CurrentBoard, this.UpdateBoardConentLocation);
            this._boardContentScaleProperty.RemoveValueChanged(this.CurrentBoard, this.UpdateBoardConentLocation);
            this.CurrentBoard.IsEnabledChanged -= this.CurrentBoard_IsEnabledChanged;
        }

        #endregion

        #region HandleInputEvent

        /// <see cref="Sytazo.Paint.Framework.InputMode.OnDeviceDown(Sytazo.Paint.Framework.ModeInputEventArgs)"/>
        /// <summary>
        ///     当设备为按下状态时的响应函数。
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnDeviceDown(ModeInputEventArgs e)
        {
            // On the UI thread the lookup returns the oldest stroke for this device by
            // FirstTimestamp.
            var writingContext = this.GetWritingContext(e.Id, true);
            if (writingContext is not null)
            {
                writingContext.IsProcessedByUI = true;
                // StylusDevice becomes null for non-stylus events because the cast yields null.
                writingContext.StylusDevice = ((e).OriginEventArgs as StylusEventArgs)?.StylusDevice;
            }

            this.DeviceDown?.Invoke(this, e);
        }

        /// <see cref="Sytazo.Paint.Framework.InputMode.OnDeviceMove(Sytazo.Paint.Framework.ModeInputEventArgs)"/>
        /// <summary>
        ///     设备为移动状态时的响应处理器。
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnDeviceMove(ModeInputEventArgs e)
        {
            var writingContext = this.GetWritingContext(e.Id, true);
            if (writingContext is not null)
            {
                writingContext.IsProcessedByUI = true;
                writingContext.StylusDevice = ((e).OriginEventArgs as StylusEventArgs)?.StylusDevice;
            }

            this.DeviceMove?.Invoke(this, e);
        }

        /// <see cref="Sytazo.Paint.Framework.InputMode.OnDeviceUp(Sytazo.Paint.Framework.ModeInputEventArgs)"/>
        /// <summary>
        ///     设备为Up状态时的响应处理器。
        /// </summary>
        /// <param name="e"></param>
        protected sealed override void OnDeviceUp(ModeInputEventArgs e)
        {
            // The flag is set for every stylus-type up, whether or not a writing context is found.
            if (e.VirtualType == VirtualDeviceType.Stylus)
                this.ShouldIgnoreOnce = true;

            var writingContext = this.GetWritingContext(e.Id, true);
            if (writingContext is null)
            {
                this.DeviceUp?.Invoke(this, e);
                return;
            }

            // The renderer is reset before the cancel check, so cancelled strokes reset it too.
            writingContext.WritingDynamicRenderer.Reset();

            // 已经明确放弃书写
            if (writingContext.IsCanceled)
            {
                this.DeviceUp?.Invoke(this, e);
                return;
            }

            writingContext.IsProcessedByUI = true;
            writingContext.StylusDevice = ((e).OriginEventArgs as StylusEventArgs)?.StylusDevice;
            // A copy of the collected points is passed, so the stroke does not share the context's
            // list.
            Element ink = this.CreateStaticInk(new StylusPointCollection(writingContext.CollectedStylusPoints), writingContext);
            // The ink is on the slide immediately in both branches below; only the undo entry made
            // through OnWritingCompleted is deferred.
            this.CurrentSlide.Add(ink);

            var writingStartTime = writingContext.WritingStartTime;
            double duration = (DateTime.Now - writingStartTime).TotalMilliseconds;

            // Only mouse strokes shorter than MinDrawingTimeInMilliseconds are held back; a 30 ms
            // click with the 100 ms default schedules completion 70 ms later.
            if (e.Type == DeviceType.Mouse && duration < this.MinDrawingTimeInMilliseconds)
            {
                var inkRecorder = new InkRecorder(ink, writingStartTime, e.Id);
                this._shortTimeInks.Add(inkRecorder);
                DispatcherTask.Start(this.MinDrawingTimeInMilliseconds - duration, () =>
                {
                    if (this.CurrentSlide is null) return;

                    // A missing recorder means RemoveGestureInk has already removed and cancelled
                    // this ink, so it must not be recorded for undo.
                    if (!this._shortTimeInks.Contains(inkRecorder)) return;

                    this._shortTimeInks.Remove(inkRecorder);
                    this.OnWritingCompleted(e.Id, ink);
                });
            }
            else
            {
                // The call is queued rather than made directly, so completion runs after the
                // current input handler returns.
                Dispatcher.CurrentDispatcher.InvokeAsync((Action)(() => this.OnWritingCompleted(e.Id, ink)));
            }

            // DeviceUp is raised on every return path; on this one it comes after the ink is on
            // the slide.
            this.DeviceUp?.Invoke(this, e);
        }

        #endregion

        #region 历史方法

        internal bool ShouldIgnoreOnce { get; set; }
        /// <summary>
        ///     根据配置信息创建一个静态的墨迹，包含墨迹相关的全部属性。
        /// </summary>
        /// <param name="points"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        protected virtual Element CreateStaticInk(StylusPointCollection points, WritingContext context)
        {
            // FitToCurve is copied from the context's drawing attributes; the property is marked
            // obsolete, hence the suppressed warning.
            var strokeElement = new Ink(new HardPenStroke(points, this.CurrentInkBoardSettings)
            {
                DrawingAttributes =
                {
#pragma warning disable CS0618
                    FitToCurve = context.DrawingAttributes.FitToCurve
#pragma warning restore CS0618
                }
            });
            // Each element gets a fresh GUID id in format "N": 32 hex digits with no hyphens.
            strokeElement.SetId(Guid.NewGuid().ToString("N"));
            return strokeElement;
        }

        /// <see cref="Sytazo.Paint.Framework.IWritingPenHandler.OnWritingStarting(StylusPlugIns.RawStylusInput, WritingContext)"/>
        /// <summary>
        ///     响应墨迹准备开始。
        /// </summary>
        protected internal virtual void OnWritingStarting(RawStylusInput rawStylusInput, WritingContext context)
        {

        }

        /// <summary>
        ///     响应墨迹已经开始。
        /// </summary>
        protected internal virtual void OnWritingStarted(RawStylusInput rawStylusInput, WritingContext context)
        {

        }

        /// <summary>
        ///     相应墨迹正在进行。
        /// </summary>
        protected internal virtual void OnWritingContinued(RawStylusInput rawStylusInput, WritingContext context)
        {

        }

        /// <summary>
        ///     响应墨迹结束之前。
        /// </summary>
        protected internal virtual void OnWritingCompleting(RawStylusInput rawStylusInput, WritingContext context)
        {

        }

        /// <summary>
        ///     响应墨迹取消。
        /// </summary>
        protected internal virtual void OnWritingCanceled(int deviceId, Element? ink = null)
        {

        }

        /// <summary>
        ///     响应墨迹结束。
        /// </summary>
        protected internal virtual void OnWritingCompleted(int deviceId, Element ink)
        {
            // The element is already on the slide from OnDeviceUp; this step only records it for
            // undo.
            this.InsertOperation(ink);
        }

        /// <summary>
        ///     输入点过滤和插值。
        /// </summary>
        /// <param name="points"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        protected internal virtual StylusPointCollection FilterStylusPoints(StylusPointCollection points, WritingContext context)
        {
            // Both thresholds shrink as the content scale grows; at scale 2 the minimum distance
            // is 0.25 and the default interpolation threshold of 3 becomes 1.5.
            double pointMinDistance = 0.5d / this._boardScale;
            double bezierInterpolationThreshold = this.BezierInterpolationThreshold / this._boardScale;

            // Interpolation continues from the context's already collected points.
            return BezierInterpolation.Interpolate(points, context.CollectedStylusPoints, bezierInterpolationThreshold, pointMinDistance);
        }

        /// <summary>
        ///     响应墨迹动态渲染。
        /// </summary>
        protected internal virtual void OnDynamicRenderering(WritingContext writingContext, DrawingContext drawingContext, StylusPointCollection stylusPoints, Geometry geometry, Brush fillBrush)
        {
            // Fills the geometry only, with no outline pen.
            drawingContext.DrawGeometry(fillBrush, null, geometry);
        }
        #endregion


        #region 事件
        /// <summary>
        ///     确认DeviceDown事件的响应。
        /// </summary>
        protected event EventHandler<ModeInputEventArgs>? DeviceDown;

        /// <summary>
        ///     确认DeviceMove事件的响应。
        /// </summary>
        protected event EventHandler<ModeInputEventArgs>? DeviceMove;

        /// <summary>
        ///     确认DeviceUp事件的响应。
        /// </summary>
        protected event EventHandler<ModeInputEventArgs>? DeviceUp;
        #endregion
        #region 内部字段和属性

        /// <summary>
        /// Size of the renderer pool built in the constructor; no code here grows it afterwards.
        /// </summary>
        private const int CacheDynamicRenderer = 20;

        private InkPresenter? _inkPresenter;

        /// <summary>
        ///     小于时间间隔的墨迹施虐，每次插入墨迹时清除超时的内容；
        /// </summary>
        private readonly List<InkRecorder> _shortTimeInks;

        /// <summary>
        /// Last content scale seen by UpdateDynamicRendererDrawingAttributes; FilterStylusPoints
        /// divides by it, so it has to stay non-zero.
        /// </summary>
        private double _boardScale = 1.0;
        private Board? _currentBoard;

        protected InkBoardSettings CurrentInkBoardSettings
        {
            get; private set;
        }

        /// <summary>
        /// Resolved once through GetBoard and then cached.
        /// </summary>
        protected Board CurrentBoard => this._currentBoard ??= this.GetBoard();

        /// <summary>
        /// Also serves as the lock object in GetWritingContext.
        /// </summary>
        private List<WritingDynamicRenderer> _inkDynamicRenderers;

        private DependencyPropertyDescriptor _boardContentScaleProperty;
        private DependencyPropertyDescriptor _boardContentOffsetProperty;
        #endregion

        #region 内部方法

        private void InitialInkPresenter()
        {
            this._inkPresenter = new InkPresenter();
            this._inkDynamicRenderers = new List<WritingDynamicRenderer>();

            for (int i = 0; i < CacheDynamicRenderer; i++)
            {
                this.AddDynamicRenderer();
            }
        }
        private void UpdateSettings()
        {
            this.CurrentInkBoardSettings = this.CurrentSlide.GetSettings<InkBoardSettings>();
            this.UpdateDynamicRendererDrawingAttributes();

            // Unsubscribing before subscribing leaves exactly one handler attached after repeated
            // switch-ons; removing a handler that is absent does nothing.
            this.CurrentInkBoardSettings.PropertyChanged -= this.State_PropertyChanged;
            this.CurrentInkBoardSettings.PropertyChanged += this.State_PropertyChanged;
        }

        private void RemoveGestureInk()
        {
            foreach (var inkRecorder in this._shortTimeInks)
            {
                // Only recorders still inside the minimum-time window have their ink removed from
                // the slide and cancelled; the list is cleared for all of them.
                if (inkRecorder.CreationTime.IsWithin(this.MinDrawingTimeInMilliseconds))
                {
                    this.CurrentSlide.Remove(inkRecorder.Ink);
                    this.OnWritingCanceled(inkRecorder.DeviceId, inkRecorder.Ink);
                }
            }
            this._shortTimeInks.Clear();
        }
        private void InsertOperation(Element element)
        {
            var undoRedoProvider = Board.GetUndoRedoProvider(this.CurrentSlide);
            // No undo entry is recorded when the slide has no undo/redo provider.
            undoRedoProvider?.Insert(new AddElementsOperation(this.CurrentSlide, element));
        }

        
        private  void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // note: 仅在笔参数变化时进行处理，切换页面时请勿触发参数更新！
            this.UpdateDynamicRendererDrawingAttributes();
        }

        private void CurrentBoard_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            foreach (var inputProcessor in this._inkDynamicRenderers)
            {
                // Device ids -1 through 99 are flagged on every renderer; ids outside this range
                // are left as they were.
                for (int i = -1; i < 100; i++)
                {
                    inputProcessor.SetIsWaitingForDownToActivate(i, true);
                }
            }
        }
        private void AttachInkPresenter()
        {
            var board = this.CurrentBoard;
            var plugins = board.GetStylusPlugins();
            foreach (StylusPlugIn renderer in this._inkDynamicRenderers)
            {
                renderer.Enabled = true;
                // DetachInkPresenter leaves renderers in the plug-in collection, so later attaches
                // only re-enable them, and Contains prevents duplicates.
                if (!plugins.Contains(renderer))
                    plugins.Add(renderer);
            }

            if (!this.InkPanel.Children.Contains(this._inkPresenter))
                this.InkPanel.Children.Add(this._inkPresenter);
        }
        private void DetachInkPresenter()
        {
            var board = this.CurrentBoard;
            var plugins = board.GetStylusPlugins();
            foreach (StylusPlugIn renderer in this._inkDynamicRenderers)
            {
                // Renderers are only disabled here, not removed from the board's plug-ins.
                if (plugins.Contains(renderer))
                    renderer.Enabled = false;
            }

            if (this.InkPanel.Children.Contains(this._inkPresenter))
                this.InkPanel.Children.Remove(this._inkPresenter);
        }

        private void AddDynamicRenderer()
        {
            var dynamicRenderer = this.CreateDynamicRenderer();
            // Each renderer's visual joins the presenter once, at creation, and stays attached.
            this._inkPresenter.AttachVisuals(dynamicRenderer.RootVisual, dynamicRenderer.DrawingAttributes);
            this._inkDynamicRenderers.Add(dynamicRenderer);
        }

        private WritingDynamicRenderer CreateDynamicRenderer()
        {
            return new WritingDynamicRenderer(this);
        }

        private void UpdateDynamicRendererDrawingAttributes()
        {
            double scale = Board.GetContentScale(this.CurrentSlide);
            var offset = Board.GetContentOffset(this.CurrentSlide);
            var scaleMatric = new Matrix();
            // Translate then Scale maps a board point to (p - offset) / scale; with offset
            // (100,50) and scale 2, (300,250) becomes (100,100).
            scaleMatric.Translate(-offset.X, -offset.Y);
            scaleMatric.Scale(1 / scale, 1 / scale);
            this._boardScale = scale;

            // Live stroke width grows with the content scale; thickness 4, InkScale 1 and scale 2
            // give 8.
            var thickness = this.CurrentInkBoardSettings.InkThickness * this.CurrentInkBoardSettings.InkScale * scale;
            var color = this.CurrentInkBoardSettings.InkColor;

            this._inkDynamicRenderers
                .ForEach(dy =>
                {
                    dy.DrawingAttributes.Width = thickness;
                    dy.DrawingAttributes.Height = thickness;
                    dy.DrawingAttributes.Color = color;
                    dy.TransformFromBoard = scaleMatric;
                });
        }

        private void UpdateBoardConentLocation(object sender, EventArgs eventArgs)
        {
            this.UpdateDynamicRendererDrawingAttributes();
        }
        internal WritingContext? GetWritingContext(int deviceId, bool onUIThread = false)
        {
            // Id -1 is treated as device 0 on both lookup paths.
            if (deviceId == -1)
                deviceId = 0;
            lock (this._inkDynamicRenderers)
            {
                // UI-thread callers get the context with the earliest FirstTimestamp for this
                // device, even if its dynamic up has already happened.
                if (onUIThread)
                    return this._inkDynamicRenderers
                        .Where(x => x.WritingContext?.DeviceId == deviceId)
                        .OrderBy(x => x.WritingContext.FirstTimestamp)
                        .FirstOrDefault()?.WritingContext;

                // Other callers skip contexts whose dynamic up has been triggered, so only a
                // stroke still in progress on this device matches.
                var dynamicRenderer = this._inkDynamicRenderers
                    .FirstOrDefault(x => x.WritingContext?.DeviceId == deviceId && !(x.WritingContext?.IsDynamicUpTriggered ?? false));
                return dynamicRenderer?.WritingContext;
            }
        }

        #endregion
    }
}
