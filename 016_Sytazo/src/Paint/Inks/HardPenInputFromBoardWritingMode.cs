/*
 * Lets a pen mode on a Board draw ink through an InkCanvas. Stylus input reaches the canvas from
 * the Board's render source, while mouse input arrives as mode device events that are forwarded to
 * the renderer by hand. OnSwitchOn creates the InkCanvas or moves it onto the current slide,
 * applies the Board's InkBoardSettings, builds the board-to-ink matrix and watches the Board's
 * content scale and offset. OnSwitchOff removes each of those hooks, so the two calls must come in
 * pairs. Mouse down, move and up points go through CollectPoints before they reach the dynamic
 * renderer. When the canvas collects strokes, InkCanvas_StrokesCollected turns the accepted ones
 * into Ink on the slide and ends the dry once no pass is still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.ComponentModel;
using DebuggingProperties = Sytazo.Paint.Framework.DebuggingProperties;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;

// ReSharper disable once CheckNamespace
namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     启用电磁输入板的笔迹模式
    /// </summary>
    public class HardPenInputFromBoardWritingMode : WritingPenMode, IDisposable
    {
        /// <summary>
        /// OnSwitchOn sets these descriptors for the Board's content scale and offset properties,
        /// and OnSwitchOff uses them again to remove the same handlers, so OnSwitchOff needs an
        /// earlier OnSwitchOn.
        /// </summary>
        private DependencyPropertyDescriptor _boardContentOffsetProperty;
        private DependencyPropertyDescriptor _boardContentScaleXProperty;

        private DependencyPropertyDescriptor _boardContentScaleYProperty;
        /// <summary>
        /// CurrentBoard fills this on its first read and nothing here clears it, so later switch
        /// cycles reuse the first Board resolved.
        /// </summary>
        private Board _currentBoard;
        /// <summary>
        /// Counts StrokesCollected passes still inside the handler; EndDry runs only when the count
        /// is back to zero.
        /// </summary>
        private int _dryingCount;
        private bool _isOn;

        /// <summary>
        /// Holds the ids seen by OnDeviceDown, including -1 for the mouse. A collected stroke whose
        /// device id is listed is kept, and its id is removed once the stroke is handled. The list
        /// allows duplicates, and Remove drops only one entry.
        /// </summary>
        private readonly List<int> _inputStylusIdList = new();
        private bool _startDry;
        /// <summary>
        /// The last Ink that InkCanvas_StrokesCollected put on the slide; OnSwitchOff resets it.
        /// </summary>
        private InkToStaticInk _theLastInk;

        /// <summary>
        /// Maps Board coordinates into the ink layer by subtracting the content offset and then
        /// dividing by the content scale. UpdateBoardMatrix rebuilds it and also hands the same
        /// matrix to the dynamic renderer.
        /// </summary>
        protected Matrix TransformFromBoard { get; set; } = Matrix.Identity;

        public HardPenInputFromBoardWritingMode()
        {
        }

        protected HardPenInputFromBoardWritingMode(ModeSettings modeSettings) : base(modeSettings)
        {
        }

        protected override void OnSwitchOn()
        {
            // The Board is read first; CurrentBoard caches it for the following switch-off and
            // later switch cycles.
            var board = CurrentBoard;
            var slide = CurrentSlide;

            //com 这个一般情况不会为空，FromBoard 模式要求必须要从 Board 获取到 Board 上面的设置
            InkBoardSettings = board.GetSettings<InkBoardSettings>();

            // The first switch-on builds the canvas. Later switch-ons reuse it and only reattach
            // it when it is not already on the current slide.
            if (InkCanvas == null)
            {
                InkCanvas = new InkCanvas(false);
                //com 依赖外界提供的 StylusPlugIn 技术，提供第三方输入设备
                AddStylusPlugInSource(board, InkCanvas);
                // GetDynamicRenderer is virtual so subclasses can supply another renderer, but
                // UpdateBoardMatrix casts to HardPenInputFromBoardDynamicRenderer, so whatever is
                // returned must derive from it.
                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
                //com 由 Plugin 提供输入支持，不需要处理鼠标事件
                InkCanvas.DynamicRenderer.AllowsMouseInput = false;
                slide.AddUtilities(InkCanvas);
                InkCanvas.Init();
                // These handlers are attached once, when the canvas is created, and stay across
                // switch cycles; each handler checks the on state itself.
                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
                InkCanvas.DynamicRendererChanged += InkCanvas_OnDynamicRendererChanged;
            }
            else
            {
                if (slide.ContainsUtilities(InkCanvas) == false)
                {
                    // The canvas can still sit on another slide, for example after a switch-on
                    // with no matching switch-off. When DebuggingProperties.IsDebug is set this
                    // throws; otherwise the canvas is detached from the old slide before it is
                    // added here.
                    var containerSlide = Slide.GetSlide(InkCanvas);
                    if (containerSlide != null)
                    {
                        //com 由于这个写笔模式会产生大量资源，这里检测一下是否没有关掉就转移到另一个页面，虽然理论上可以，但是非常不建议这么做
                        if (DebuggingProperties.IsDebug)
                        {
                            if (containerSlide.Parent is Board containerBoard &&
                                ReferenceEquals(containerBoard, board) == false)
                            {
                                throw new ArgumentException($"跨Board使用笔模式，一个笔模式实例只能在一个 Board 使用，" +
                                                            $"当前的笔模式已经在 Board = {containerBoard.Name} {containerBoard.GetHashCode()} 使用" +
                                                            $"{(_isOn ? "，同时这个笔模式还在开启过程中" : "")}，" +
                                                            $"此时在 Board = {board.Name} {board.GetHashCode()} 上使用了这个笔模式，" +
                                                            $"如果你不知道当前发生了什么，请将张三叫过去");
                            }

                            throw new ArgumentException("在重新打开笔模式，发现切换模式" + (_isOn ? "不成对，上一次的笔模式没有关闭" : "成对，上一次的笔模式已经关闭但没有预期从页面移除"))
                            {
                                Data =
                                {
                                    {"笔迹所在的页面", containerSlide.Id},
                                    {"当前模式所在的页面", slide.Id}
                                }
                            };
                        }

                        containerSlide.RemoveUtilities(InkCanvas);
                    }

                    slide.AddUtilities(InkCanvas);
                    // Start pairs with Stop in OnSwitchOff; only a newly created canvas gets Init.
                    InkCanvas.Start();
                }
            }

            // Tags the canvas with the current slide; OnSwitchOff clears it again.
            InkCanvas.SetValue(Slide.SlideProperty, CurrentSlide);

            InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;

            // With NormalizeInkThickness set, the renderer gets the slide's normalize scale,
            // otherwise 1 for unscaled thickness. This scale is set only at switch-on; later
            // settings changes reach the renderer only through UpdateInkBoardSettings.
            if (InkBoardSettings.NormalizeInkThickness)
            {
                InkCanvas.DynamicRenderer!.UpdateInkThicknessScaleForNormalize(
                    InkThicknessUtils.GetInkThicknessScaleForNormalize(CurrentSlide));
            }
            else
            {
                InkCanvas.DynamicRenderer!.UpdateInkThicknessScaleForNormalize(1);
            }

            // Settings go to the renderer before the matrix is built; both are repeated whenever
            // the Board's content scale or offset changes.
            UpdateInkBoardSettings();
            UpdateBoardMatrix();

            //com 监听 Board 上的属性是否被修改
            _boardContentScaleXProperty =
                DependencyPropertyDescriptor.FromProperty(Board.ContentScaleXProperty, typeof(Board));
            // One handler serves all three properties, so any zoom or pan on the Board rebuilds
            // the matrix.
            _boardContentScaleXProperty.AddValueChanged(board, UpdateBoardContentLocation);
            _boardContentScaleYProperty =
                DependencyPropertyDescriptor.FromProperty(Board.ContentScaleYProperty, typeof(Board));
            _boardContentScaleYProperty.AddValueChanged(board, UpdateBoardContentLocation);
            _boardContentOffsetProperty =
                DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            _boardContentOffsetProperty.AddValueChanged(board, UpdateBoardContentLocation);

            // _isOn is set only after all setup, so InkCanvas_StrokesCollected ignores anything
            // collected before this point.
            _isOn = true;
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            //com 此时画的笔迹会被直接丢掉
            InkCanvas.Stop();
            var board = CurrentBoard;
            //com 移除渲染的笔迹纸面
            CurrentSlide.RemoveUtilities(InkCanvas);

            InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;

            // Removal must pass the same Board and handler as OnSwitchOn; the board comes from the
            // cached CurrentBoard, so it matches.
            _boardContentScaleXProperty.RemoveValueChanged(board, UpdateBoardContentLocation);
            _boardContentScaleYProperty.RemoveValueChanged(board, UpdateBoardContentLocation);
            _boardContentOffsetProperty.RemoveValueChanged(board, UpdateBoardContentLocation);

            // _theLastInk may still be null if no stroke was kept. Clearing the ids stops this
            // session's downs from keeping strokes in the next session.
            _theLastInk?.Reset();
            _inputStylusIdList.Clear();
            InkCanvas.ClearValue(Slide.SlideProperty);
            _isOn = false;
            base.OnSwitchOff();
        }


        /// <summary>
        ///     直接抛出系统上不存在的 Touch Frame Point.Q 和 R 属性，表示当时被抬起的原因是从外界失去输入
        /// </summary>
        public void LostCapture()
        {
            // InkCanvas is created in the first OnSwitchOn, so this call needs at least one
            // switch-on first.
            InkCanvas.LostCapture();
        }

        protected InkCanvas InkCanvas { get; set; }

        /// <summary>
        /// Reads the flag from whichever renderer the canvas holds; OnSwitchOn and
        /// InkCanvas_OnDynamicRendererChanged set it to false.
        /// </summary>
        private bool AllowsMouseInput => InkCanvas.DynamicRenderer!.AllowsMouseInput;

        public void Dispose()
        {
            // Disposing while the mode is on throws when IsDebug is set. Otherwise the Board's
            // mode is replaced by DisposedMode so the Board stops using this instance, and the
            // canvas is then disposed.
            if (IsOn)
            {
                //com 调试模式下直接报错，提前结束释放
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException($"禁止在当前 {GetType().FullName} Mode 使用过程中，调用 Dispose 进行释放，请先在 Board 中将此 Mode 切走。仅调试下抛出，如有问题请找张三");
                }

                //com 如果忘记切走此模式就释放，切换至 DisposedMode ，防止被使用
                var board = GetBoard();
                if (board != null)
                {
                    board.Mode = new DisposedMode();
                }
            }

            InkCanvas?.Dispose();
        }

        //com 2018年12月13日16:00:55 由于 Wisper 存在缓存机制，最后的笔迹如果在可以忽略的速度下抬起，会延迟到下一个笔迹的 Down 才响应
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            int id = e.Id;

            // Only the mouse (id -1) is fed to the renderer here, because stylus input reaches the
            // canvas through the Board's plug-in source. Every id, the mouse included, is recorded
            // so that its stroke is kept later.
            if (IsMouse(id))
            {
                var points = CollectPoints(e.GetStylusPoints());
                InkCanvas.DynamicRenderer!.Down(id, Environment.TickCount, points);
            }

            _inputStylusIdList.Add(id);
            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            var id = e.Id;
            if (IsMouse(id))
            {
                //com 传入的值是 Board 的，需要转换 Ink 层的值
                var points = CollectPoints(e.GetStylusPoints());
                InkCanvas.DynamicRenderer!.Move(id, Environment.TickCount, points);
            }

            base.OnDeviceMove(e);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            var id = e.Id;
            if (IsMouse(id))
            {
                var points = CollectPoints(e.GetStylusPoints());
                InkCanvas.DynamicRenderer!.Up(id, Environment.TickCount, points);
            }

            base.OnDeviceUp(e);
        }

        private Board CurrentBoard => _currentBoard ?? (_currentBoard = GetBoard());

        private void UpdateBoardMatrix()
        {
            var slide = CurrentSlide;
            if (slide == null)
            {
                return;
            }

            // Content scale and offset are read as attached values on the slide.
            var scaleX = Board.GetContentScaleX(slide);
            var scaleY = Board.GetContentScaleY(slide);
            var offset = Board.GetContentOffset(slide);

            // Worked example: with offset (10, 20) and scale 2, board point (30, 60) maps to
            // ((30-10)/2, (60-20)/2) = (10, 20).
            var matrix = new Matrix();
            matrix.Translate(-offset.X, -offset.Y);
            matrix.Scale(1 / scaleX, 1 / scaleY);
            TransformFromBoard = matrix;
            ((HardPenInputFromBoardDynamicRenderer) InkCanvas.DynamicRenderer!).TransformFromBoard = matrix;
        }

        /// <summary>
        /// -1 is the only id treated as the mouse; every other id counts as a stylus.
        /// </summary>
        private static bool IsMouse(int id)
        {
            return id is -1;
        }

        /// <summary>
        /// Shared handler for the three Board property descriptors; sender and args are unused.
        /// </summary>
        private void UpdateBoardContentLocation(object sender, EventArgs e)
        {
            UpdateInkBoardSettings();
            UpdateBoardMatrix();
        }

        private void InkBoardSettings_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateInkBoardSettings();
        }

        /// <summary>
        ///     将 Board 上的输入点转换至 Ink 上的点集
        /// </summary>
        /// <param name="stylusPointList"></param>
        private StylusPointCollection CollectPoints(IEnumerable<StylusPoint> stylusPointList)
        {
            // The points are copied into a new collection, so the caller's sequence is left
            // untouched. Matrix is a struct, so inverting the local copy leaves TransformFromBoard
            // unchanged. With offset (10, 20) and scale 2, the inverse maps (5, 5) to (20, 30).
            // Only X and Y are rewritten, so pressure and other values are kept.
            var collection = new StylusPointCollection(stylusPointList);
            var matrix = TransformFromBoard;
            matrix.Invert();
            for (var index = 0; index < collection.Count; index++)
            {
                var stylusPoint = collection[index];
                var point = stylusPoint.ToPoint();
                point = matrix.Transform(point);
                stylusPoint.X = point.X;
                stylusPoint.Y = point.Y;
                // StylusPoint is a struct, so the changed copy has to be written back into the
                // collection.
                collection[index] = stylusPoint;
            }

            return collection;
        }

        private void AddStylusPlugInSource(Board board, InkCanvas inkCanvas)
        {
            // Without an IStylusPlugInSource the canvas gets no event source. This throws only
            // when IsDebug is set; otherwise the mode carries on without one.
            if (Board.GetRenderSource(board) is IStylusPlugInSource source)
            {
                inkCanvas.EventSource = source;
            }
            else
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException("Board 没有提供注入的输入，要求 Board 的输入层是 BoardEventSource 将样式的 PART_DecoratorSource 修改为 BoardEventSource 类");
                }
            }
        }

        protected InkBoardSettings InkBoardSettings { get; set; }

        protected virtual HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new HardPenInputFromBoardDynamicRenderer(inkCanvas);
        }

        /// <summary>
        /// Runs when the canvas swaps renderers. While the mode is on, the new renderer gets the
        /// current settings and matrix, and mouse input is turned off again because the OnDevice
        /// methods forward mouse points themselves. The new renderer must satisfy the cast in
        /// UpdateBoardMatrix.
        /// </summary>
        private void InkCanvas_OnDynamicRendererChanged(object sender, DynamicRenderer e)
        {
            if (IsOn)
            {
                UpdateInkBoardSettings();
                UpdateBoardMatrix();
                e.AllowsMouseInput = false;
            }
        }

        protected virtual void InkCanvas_StrokesCollected(object sender, InkSynchronizer e)
        {
            if (_isOn == false)
            {
                return;
            }

            _startDry = true;
            _dryingCount++;

            InkToStaticInk lastDisplayInk = null;
            foreach (var strokeSynchronizer in e.BeginDry())
            {
                // A stroke is converted only if its device went down through OnDeviceDown, it has
                // more than 50 points, or it ended by lost capture; any other stroke is not added
                // to the slide. Null points fail the count test.
                var isStylusInput = _inputStylusIdList.Contains(strokeSynchronizer.StylusDeviceId);
                var isPointMoreThanCount = strokeSynchronizer.StylusPointCollection?.Count > 50; 
                var isLostCapture = strokeSynchronizer.LostCapture;
                if ( isStylusInput || isPointMoreThanCount || isLostCapture)
                {
                    var element = StrokeSynchronizerToElement(strokeSynchronizer);
                    if (element != null)
                    {
                        lastDisplayInk = new InkToStaticInk(element, CurrentSlide);
                        lastDisplayInk.AddToSlide();
                    }

                    // The id is removed even when no element was produced.
                    _inputStylusIdList.Remove(strokeSynchronizer.StylusDeviceId);
                }
            }

            // A pass that adds nothing leaves the previous _theLastInk in place.
            if (lastDisplayInk != null)
            {
                _theLastInk = lastDisplayInk;
            }


            _startDry = false;
            _dryingCount--;
            // EndDry gets this pass's synchronizer only when the counter is back to zero, that is,
            // when no outer pass is still inside this method.
            if (_dryingCount == 0 && _startDry is false)
            {
                EndDry(e);
            }
        }

        /// <summary>
        /// Virtual so subclasses can change how and when the dry ends.
        /// </summary>
        protected virtual void EndDry(InkSynchronizer synchronizer)
        {
            synchronizer.EndDry();
        }

        protected virtual Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var ink = AsInk(synchronizer);
            return ink;
        }

        /// <summary>
        /// Null or empty point sets return null, and the caller then skips them. The drawing
        /// attributes are cloned so the new stroke does not share them with the synchronizer.
        /// GetGeometry is called once before the stroke is wrapped, and its result is not used
        /// here.
        /// </summary>
        protected virtual Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var inputStylusPoints = synchronizer.StylusPointCollection;

            if (inputStylusPoints == null || inputStylusPoints.Any() == false)
            {
                return null;
            }

            //com 笔迹样式
            var drawingAttributes = synchronizer.DrawingAttributes.Clone();

            //com 递增
            var combinedStroke = new CombinedStroke(inputStylusPoints, drawingAttributes);
            combinedStroke.GetGeometry(combinedStroke.DrawingAttributes);
            var ink = new Ink(combinedStroke);
            return ink;
        }

        protected virtual void UpdateInkBoardSettings()
        {
            // Pushes the current InkBoardSettings to whatever renderer the canvas holds. It runs
            // at switch-on, on settings changes, on Board zoom or pan, and on renderer swaps.
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }
        
        /// <summary>
        /// The Conditional attribute drops calls when DEBUG is not defined; each line written
        /// carries a round-trip ("o") timestamp.
        /// </summary>
        [Conditional("DEBUG")]
        private void Trace(string str)
        {
            Debug.WriteLine(DateTime.Now.ToString("o") + " " + str);
        }
    }
}
