/*
 * Hard pen mode that places an InkCanvas either in the board's utility layer or in the current
 * slide; the constructor picks which one, once. OnSwitchOn fetches the board's InkBoardSettings,
 * places the canvas, subscribes to settings changes and pushes the settings to the canvas
 * renderer. OnSwitchOff stops and removes the canvas and unsubscribes, so the two calls come in
 * pairs. In board mode, changes to the board's content scale or offset recompute a board-to-slide
 * matrix, which the renderer shares and which is applied to finished strokes. Collected strokes
 * become Ink added to the current slide.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Media;


namespace Sytazo.Paint.Inks.HardPenSlideWritingMode_
{
    /// <inheritdoc cref="HardPenWritingMode"/>
    [Obsolete("这个类还没实现完成，暂时放在这里")]
    public class HardPenWritingMode2 : WritingPenMode, IPenMode, IDisposable
    {
        private DependencyPropertyDescriptor _boardContentScaleProperty = default!;
        private DependencyPropertyDescriptor _boardContentOffsetProperty = default!;
        private int _dryingCount;
        private bool _startDry;

        protected Matrix TransformFromBoard { get; set; } = Matrix.Identity;

        /// <param name="isInkInBoard">如果是 true，则墨迹渲染在画板内，否则渲染在幻灯片内</param>
        public HardPenWritingMode2(bool isInkInBoard)
        {
            IsInkInBoard = isInkInBoard;
        }

        #region IsInkInBoard

        public bool IsInkInBoard { get; }

        #endregion

        protected override void OnSwitchOn()
        {
            Board? board = GetBoard();
            // Settings are read before the canvas is placed, but UpdateInkBoardSettings below
            // dereferences InkCanvas, so the Add call must run before it.
            InkBoardSettings = board.GetSettings<InkBoardSettings>();

            if (IsInkInBoard)
                AddInkCanvasInBoard(board);
            else
                AddInkCanvasInSlide();

            InkBoardSettings.PropertyChanged += InkBoardSettings_OnPropertyChanged;
            UpdateInkBoardSettings();
            base.OnSwitchOn();
        }

        protected override void OnSwitchOff()
        {
            // Stop pairs with the Start done when an existing canvas is re-added on a later
            // switch-on; the canvas itself is kept for reuse until Dispose.
            InkCanvas.Stop();
            Board board = GetBoard();

            if (IsInkInBoard)
                RemoveInkCanvasInBoard(board);
            else
                RemoveInkCanvasInSlide();
            InkBoardSettings.PropertyChanged -= InkBoardSettings_OnPropertyChanged;

            base.OnSwitchOff();
        }

        #region 当墨迹添加到板中时

        /// <summary>
        /// The first call builds the canvas, gives it its renderer before adding it to the board
        /// utilities and calling Init, and hooks stroke collection once. Later calls reuse the
        /// canvas and only re-add and restart it when the board no longer holds it.
        /// </summary>
        private void AddInkCanvasInBoard(Board board)
        {
            if (InkCanvas is null)
            {
                InkCanvas = new InkCanvas(false);
                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
                board.AddBoardUtilitiesElement(InkCanvas);
                InkCanvas.Init();
                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
            }
            else if (!board.ContainsBoardUtilitiesElement(InkCanvas))
            {
                board.AddBoardUtilitiesElement(InkCanvas);
                InkCanvas.Start();
            }

            InkCanvas.SetValue(Slide.SlideProperty, CurrentSlide);

            // The matrix is computed now and again on each ContentScale or ContentOffset change;
            // the listeners added here are removed in RemoveInkCanvasInBoard.
            UpdateBoardMatrix();
            _boardContentScaleProperty =
                DependencyPropertyDescriptor.FromProperty(Board.ContentScaleProperty, typeof(Board));
            _boardContentScaleProperty.AddValueChanged(board, UpdateBoardContentLocation);
            _boardContentOffsetProperty =
                DependencyPropertyDescriptor.FromProperty(Board.ContentOffsetProperty, typeof(Board));
            _boardContentOffsetProperty.AddValueChanged(board, UpdateBoardContentLocation);
        }

        private void RemoveInkCanvasInBoard(Board board)
        {
            board.RemoveBoardUtilitiesElement(InkCanvas);
            _boardContentScaleProperty.RemoveValueChanged(board, UpdateBoardContentLocation);
            _boardContentOffsetProperty.RemoveValueChanged(board, UpdateBoardContentLocation);
        }

        /// <summary>
        /// 更新板变换矩阵
        /// </summary>
        private void UpdateBoardMatrix()
        {
            // Board to slide mapping: subtract the offset, then divide by the scale. With offset
            // (100, 50) and scale 2, board point (300, 150) gives (100, 50). A scale of zero
            // yields infinite factors, since the division is floating point.
            var scale = Board.GetContentScale(CurrentSlide);
            var offset = Board.GetContentOffset(CurrentSlide);
            Matrix matrix = new Matrix();
            matrix.Translate(-offset.X, -offset.Y);
            matrix.Scale(1 / scale, 1 / scale);
            TransformFromBoard = matrix;
            ((HardPenDynamicRenderer)InkCanvas.DynamicRenderer).TransformFromBoard = matrix;
        }

        /// <summary>
        /// 板左上角相对于幻灯片的位置变化
        /// </summary> 
        private void UpdateBoardContentLocation(object? sender, EventArgs e)
        {
            UpdateBoardMatrix();
        }

        #endregion

        #region 当墨迹添加到当前幻灯片中时

        private void AddInkCanvasInSlide()
        {
            var slide = CurrentSlide;
            if (InkCanvas is null)
            {
                Board board = GetBoard();
                InkCanvas = new InkCanvas(false);
                // In slide mode the canvas takes its stylus input from the board's render source
                // when that source implements IStylusPlugInSource; otherwise EventSource is left
                // as it was.
                AddStylusPlugInSource(board, InkCanvas);
                InkCanvas.DynamicRenderer = GetDynamicRenderer(InkCanvas);
                slide.AddUtilities(InkCanvas);
                InkCanvas.Init();
                InkCanvas.StrokesCollected += InkCanvas_StrokesCollected;
            }
            else if (!slide.ContainsUtilities(InkCanvas))
            {
                slide.AddUtilities(InkCanvas);
                InkCanvas.Start();
            }
        }

        private void RemoveInkCanvasInSlide()
        {
            CurrentSlide.RemoveUtilities(InkCanvas);
        }

        #endregion

        /// <summary>
        /// In board mode the returned renderer must be a HardPenDynamicRenderer, because
        /// UpdateBoardMatrix casts to it and throws otherwise.
        /// </summary>
        protected virtual DynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
            => new HardPenDynamicRenderer(inkCanvas, IsInkInBoard);

        /// <summary>
        /// 添加板的手写笔信号源
        /// </summary>
        private void AddStylusPlugInSource(Board board, InkCanvas inkCanvas)
        {
            if (Board.GetRenderSource(board) is IStylusPlugInSource stylusPlugInSource)
            {
                inkCanvas.EventSource = stylusPlugInSource;
            }
        }

        protected InkCanvas InkCanvas { get; set; } = default!;
        private InkBoardSettings InkBoardSettings { get; set; } = default!;

        private void InkBoardSettings_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            UpdateInkBoardSettings();
        }

        /// <summary>
        /// Each stroke the synchronizer hands out is turned into Ink and added to the current
        /// slide, and strokes that AsInk rejects are skipped. EndDry runs only when this call
        /// brings the counter back to zero, so a call made while another is still inside its loop
        /// leaves the ending to the outer one.
        /// </summary>
        protected virtual void InkCanvas_StrokesCollected(object? sender, InkSynchronizer e)
        {
            _startDry = true;
            _dryingCount++;
            foreach (InkSynchronizer.StrokeSynchronizer collectStrokeSynchronizer in e.BeginDry())
            {
                if (AsInk(collectStrokeSynchronizer) is { } ink) CurrentSlide.Add(ink);
            }
            _startDry = false;
            _dryingCount--;

            if ((_dryingCount == 0) && !_startDry)
            {
                e.EndDry();
            }
        }

        protected virtual Ink? AsInk(InkSynchronizer.StrokeSynchronizer synchronizer)
        {
            var points = synchronizer.StylusPointCollection;
            // A stroke with no points yields null, which the caller skips.
            if (points is null || !points.Any()) return null;
            var drawingAttributes = synchronizer.DrawingAttributes.Clone();
            var stroke = new CombinedStroke(points, drawingAttributes);
            // In board mode the stroke's points are mapped into slide coordinates with the same
            // matrix the renderer holds.
            if (IsInkInBoard)
            {
                stroke.Transform(TransformFromBoard, true);
            }
            stroke.GetGeometry(stroke.DrawingAttributes);
            return new Ink(stroke);
        }

        protected void UpdateInkBoardSettings()
        {
            InkCanvas.DynamicRenderer.UpdateInkBoardSettings(InkBoardSettings);
        }

        public void Dispose()
        {
            // InkCanvas stays null until the first switch-on, hence the null check.
            InkCanvas?.Dispose();
        }
    }
}
