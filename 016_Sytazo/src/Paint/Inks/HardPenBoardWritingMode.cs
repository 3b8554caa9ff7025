/*
 * Switching on lays an InkCanvas over the current board, feeds it stylus input from the board's
 * render source, and turns collected strokes into ink elements on the current slide. A matrix from
 * board to content coordinates is rebuilt whenever the board's ContentScale or ContentOffset
 * changes. It is kept both here, for finished strokes, and in the dynamic renderer, for live
 * points. Switching off stops and detaches the canvas and unhooks every listener that switching on
 * added. It then lets the newest ink be withdrawn. OnSwitchOff depends on the board and the
 * property descriptors that OnSwitchOn stored, so it must follow OnSwitchOn.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media;
using Sytazo.ComponentModel;
using DebuggingProperties = Sytazo.Paint.Framework.DebuggingProperties;
using Sytazo.Diagnostics.Trace;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Point = System.Windows.Point;

namespace Sytazo.Paint.Inks
{
    public class HardPenBoardWritingMode : WritingPenMode, IPenMode, IDisposable
    {
        private DependencyPropertyDescriptor _boardContentScaleProperty;
        private DependencyPropertyDescriptor _boardContentOffsetProperty;

        /// <summary>
        /// The newest ink from the last StrokesCollected call that produced one; OnSwitchOff passes
        /// it to Reset.
        /// </summary>
        private InkToStaticInk _theLastInk;

        protected Matrix TransformFromBoard { get; set; } = Matrix.Identity;

        public HardPenBoardWritingMode()
        {
        }

        protected override void OnSwitchOn()
        {
            // Kept so OnSwitchOff detaches from the same board, even if GetBoard would return
            // another one by then.
            var board = CurrentBoard = GetBoard();
            InkBoardSettings = board.GetSettings<InkBoardSettings>();

            // The canvas is built once and reused. StrokesCollected is subscribed only here, so
            // repeated switch-ons never add a second handler.
            if (InkCanvas is null)
            {
                InkCanvas = new InkCanvas(false);
                AddStylusPlugInSource(board, InkCanvas);
                // UpdateBoardMatrix casts this renderer to HardPenBoardDynamicRenderer, so an
                // override of GetDynamicRenderer must return that type or a subclass.
                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
                board.AddBoardUtilitiesElement(InkCanvas);
                InkCanvas.Init();

                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
            }
            else
            {
                // A reused canvas is added and restarted only when the board no longer holds it.
                // This avoids adding it twice.
                if (!board.ContainsBoardUtilitiesElement(InkCanvas))
                {
                    board.AddBoardUtilitiesElement(InkCanvas);
                    InkCanvas.Start();
                }
            }

            InkCanvas.SetValue(Slide.SlideProperty, CurrentSlide);

            InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;
            UpdateInkBoardSettings();
            // The renderer must already be set, because this call writes the matrix into it.
            UpdateBoardMatrix();

            // The descriptors are kept in fields so OnSwitchOff can remove the same handlers from
            // the same board.
            _boardContentScaleProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            _boardContentScaleProperty.AddValueChanged(board, UpdateBoardContentLocation);
            _boardContentOffsetProperty = DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            _boardContentOffsetProperty.AddValueChanged(board, UpdateBoardContentLocation);

            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            InkCanvas.Stop();

            var board = CurrentBoard;
            board.RemoveBoardUtilitiesElement(InkCanvas);

            InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;

            _boardContentScaleProperty.RemoveValueChanged(board, UpdateBoardContentLocation);
            _boardContentOffsetProperty.RemoveValueChanged(board, UpdateBoardContentLocation);

            // Reset may remove the newest ink if it is very young and short; see
            // InkToStaticInk.Reset.
            _theLastInk?.Reset();

            base.OnSwitchOff();
        }

        protected virtual DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
        {
            return new HardPenBoardDynamicRenderer(inkCanvas);
        }

        private Board CurrentBoard { get; set; }

        protected InkCanvas InkCanvas { get; set; }

        private InkBoardSettings InkBoardSettings { get; set; }
        
        private int _dryingCount;
        private bool _startDry;

        /// <summary>
        /// WPF's new Matrix() is identity, and Translate then Scale append in order. Example with
        /// offset (100, 50) and scale 2: board point (300, 150) becomes (200, 100) and then (100,
        /// 50) in content coordinates.
        /// </summary>
        private void UpdateBoardMatrix()
        {
            var contentScale = Board.GetContentScale(CurrentSlide);
            var contentOffset = Board.GetContentOffset(CurrentSlide);

            var transform = new Matrix();
            transform.Translate(-contentOffset.X, -contentOffset.Y);
            transform.Scale(1 / contentScale, 1 / contentScale);

            TransformFromBoard = transform;

            var inkCanvasDynamicRenderer = (HardPenBoardDynamicRenderer)InkCanvas.DynamicRenderer;
            inkCanvasDynamicRenderer.TransformFromBoard = transform;
        }

        private void UpdateBoardContentLocation(object sender, EventArgs e)
        {
            UpdateBoardMatrix();
        }

        private void InkBoardSettings_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateInkBoardSettings();
        }

        private void AddStylusPlugInSource(Board board, InkCanvas inkCanvas)
        {
            if (Board.GetRenderSource(board) is IStylusPlugInSource eventSource) {
                inkCanvas.EventSource = eventSource;
            }
        }

        /// <summary>
        /// Each entry raises _dryingCount and each exit lowers it, so EndDry is called only by the
        /// run that brings the count back to zero. If this handler runs again before an earlier run
        /// has left, only the last run out commits.
        /// </summary>
        protected virtual void InkCanvas_StrokesCollected(object sender, InkSynchronizer e)
        {
            // 这行代码的结果是，如果是在 Draying 期间进入此函数，则会延伸 Dry 的时间
            _startDry = true;
            _dryingCount++;

            InkToStaticInk theLastInk = null;
            // Each synchronizer becomes an ink on the slide at once. Those with no points are
            // skipped.
            foreach (var synchronizer in e.BeginDry())
            {
                var ink = AsInk(synchronizer);
                if (ink is null)
                {
                    continue;
                }

                theLastInk = new InkToStaticInk(ink, CurrentSlide);
                theLastInk.AddToSlide();
            }

            if (theLastInk != null)
            {
                // Only the newest ink is remembered. A call that produced no ink leaves the
                // earlier value in place.
                _theLastInk = theLastInk;
            }

            _startDry = false;
            _dryingCount--;

            // NOTE: 不能提前提交，需要确保在所有绘制结束后提交
            if (_dryingCount == 0 && !_startDry)
            {
                e.EndDry();
            }
        }

        protected virtual Ink AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var points = synchronizer.StylusPointCollection;
            if (points is null || !points.Any())
            {
                return null;
            }

            // Clones the drawing attributes so the stroke does not share them with the
            // synchronizer. Returns null for empty or missing points, and StrokesCollected then
            // skips that synchronizer.
            var drawingAttributes = synchronizer.DrawingAttributes.Clone();
            var combinedStroke = new CombinedStroke(points, drawingAttributes);

            // Maps the points into content coordinates with the same matrix the renderer uses for
            // live points.
            combinedStroke.Transform(TransformFromBoard, true);
            combinedStroke.GetGeometry(combinedStroke.DrawingAttributes);

            return new Ink(combinedStroke);
        }

        protected void UpdateInkBoardSettings()
        {
            // Needs InkCanvas to exist, so this only works after OnSwitchOn has created it.
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }

        public void Dispose()
        {
            // While the mode is on, debug builds throw. Other builds instead move the board to a
            // DisposedMode before the canvas is disposed.
            if (IsOn) {
                if (DebuggingProperties.IsDebug)
                {
                    throw new InvalidOperationException($"禁止在当前 {GetType().FullName} Mode 使用过程中，调用 Dispose 进行释放，请先在 Board 中将此 Mode 切走。仅调试下抛出，如有问题请找李明");
                }
                var board = GetBoard();
                if (board != null)
                {
                    board.Mode = new DisposedMode();
                }
            }

            // 如果没有创建 InkCanvas，则不会进行创建释放
            InkCanvas?.Dispose();
        }
    }
}
