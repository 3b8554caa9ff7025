/*
 * Eraser mode that deletes whole ink strokes touched by an elliptical eraser while the main device
 * drags. At device down it snapshots every Ink on the slide together with its stroke. Each move
 * hit-tests a short trail of recent positions against the remaining strokes, then hides and queues
 * the inks it hits. At device up the queued inks are removed from the slide in one undoable step,
 * and once no devices remain the eraser mask's own undo step is recorded. A cursor element follows
 * the pointer and fades out after a pause.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Threading;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks
{
    public class LassoEraserMode : Mode, IEraserMode
    {
        private Ink[]? _inkArray;
        /// <summary>
        /// Holds inks hidden during the current drag. The list is kept across presses and emptied
        /// at device up.
        /// </summary>
        private List<Ink>? _deleInk;
        private List<Point>? _points;
        private EraserMask? _eraserMask;
        private StrokeCollection _strokeCollection = null!;
        protected PointEraserBoardSettings PointEraserBoardSettings => CurrentSlide.GetSettings<PointEraserBoardSettings>();
        /// <summary>
        /// Number of positions kept between moves. With the newly added point, each hit test covers
        /// up to four positions.
        /// </summary>
        private static readonly int MaxPoints = 3;

        public LassoEraserMode()
        {
            EraserCursor = MakeDefaultCursorElement(default);
            _autoHideEraserTask = new DispatcherTask(500, HideEraserCursor);
        }

        public FrameworkElement EraserCursor { get; set; }

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            _deleInk ??= new List<Ink>();
            _points = new List<Point>();
            _strokeCollection = new StrokeCollection();
            var inkArrayTemp = CurrentSlide.Elements.OfType<Ink>();
            // The snapshot is rebuilt at each device down, so inks added later in the same press
            // are never hit.
            _inkArray = inkArrayTemp as Ink[] ?? inkArrayTemp.ToArray();
            foreach (var i in _inkArray)
            {
                var stroke = i.InnerStroke;
                _strokeCollection.Add(stroke);
            }
            // A new mask is made only when GetDeviceCount reports one, so further devices in the
            // same press keep the existing mask.
            if (GetDeviceCount() == 1)
            {
                _eraserMask = new EraserMask(CurrentSlide);
            }
            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            var deviceId = GetMainDeviceId();
            // Moves from any device other than the main one are ignored entirely, including for
            // the cursor.
            if (deviceId != e.Id)
            {
                return;
            }
            var mousePosition = e.Position;
            MoveEraserCursorTo(mousePosition);
            _points!.Add(mousePosition);
            var ellipseStylusShape = new EllipseStylusShape(PointEraserBoardSettings.PointEraserSize.Width, PointEraserBoardSettings.PointEraserSize.Height);
            var strokes = _strokeCollection.HitTest(_points, ellipseStylusShape);
            foreach (var stroke in strokes)
            {
                foreach (var i in _inkArray!)
                {
                    // Inks no longer on the slide are skipped. A hit ink is hidden rather than
                    // removed, so the slide changes only once at device up. Its stroke leaves the
                    // collection, so later moves cannot hit it again.
                    if (stroke != i.InnerStroke || CurrentSlide.Contains(i) == false) continue;
                    i.Visibility = Visibility.Hidden;
                    _deleInk!.Add(i);
                    _strokeCollection.Remove(stroke);
                }
            }
            // Trimming runs after the hit test; for example, four points drop the oldest and leave
            // three.
            if (_points.Count > MaxPoints)
            {
                _points.RemoveRange(0, _points.Count - MaxPoints);
            }
            _eraserMask?.MoveTexture(mousePosition, PointEraserBoardSettings.PointEraserSize);
            base.OnDeviceMove(e);
        }

        protected override void OnDeviceHover(ModeInputEventArgs e)
        {
            MoveEraserCursorTo(e.Position);
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (_deleInk!.Any())
            {
                // Inks removed by other code during the drag are filtered out, and duplicates are
                // dropped.
                var inkList = _deleInk!.Where(ink => CurrentSlide.Contains(ink)).Distinct().ToList();
                _deleInk!.Clear();
                CurrentSlide.Remove(inkList);
                foreach (var ink in inkList)
                {
                    // Visibility is restored after removal, so the inks show again if the removal
                    // is undone.
                    ink.Visibility = Visibility.Visible;
                }
                var operation = new RemoveElementsOperation(CurrentSlide, inkList);
                CurrentSlide.GetUndoRedoProvider().Insert(operation);
            }
            // The mask's undo step is recorded only after the last device lifts.
            if (GetDeviceCount() == 0)
            {
                var operation = _eraserMask?.CreateUndoRedo();
                if (operation != null)
                {
                    CurrentSlide.GetUndoRedoProvider().Insert(operation);
                }
            }
            base.OnDeviceUp(e);
        }

        protected override void OnSwitchOn()
        {
            base.OnSwitchOn();
            CurrentSlide.Cursor = Cursors.None;
            // The system cursor is hidden while the mode is on, and the eraser element takes its
            // place.
            CurrentSlide.MouseLeave += CurrentSlide_MouseLeave;
        }

        protected override void OnSwitchOff()
        {
            base.OnSwitchOff();
            CurrentSlide.RemoveUtilities(EraserCursor);
            // ClearValue gives back the slide's inherited or styled cursor instead of forcing one.
            CurrentSlide.ClearValue(FrameworkElement.CursorProperty);
            CurrentSlide.MouseLeave -= CurrentSlide_MouseLeave;
            _eraserMask = null;
        }

        public static FrameworkElement? MakeDefaultCursorElement(Size pointEraserSize)
        {
            return default;
        }

        private void UpdateEraserCursor()
        {
            EraserCursor.Width = PointEraserBoardSettings.PointEraserSize.Width;
            EraserCursor.Height = PointEraserBoardSettings.PointEraserSize.Height;
        }

        private readonly DispatcherTask _autoHideEraserTask;

        private void MoveEraserCursorTo(Point point)
        {
            // Adds the cursor back after a mouse leave or switch-off removed it, and sizes it to
            // the current eraser size.
            if ((VisualTreeHelper.GetParent(EraserCursor)) == null)
            {
                CurrentSlide.AddUtilities(EraserCursor);
                UpdateEraserCursor();
            }
            // The animation is cleared first because a running or held fade-out would override the
            // local opacity of 1.
            EraserCursor.BeginAnimation(UIElement.OpacityProperty, null);
            EraserCursor.Opacity = 1;
            TranslateTransform? translateTransform = EraserCursor.RenderTransform as TranslateTransform;
            if (translateTransform == null)
            {
                translateTransform = new TranslateTransform();
                EraserCursor.RenderTransform = translateTransform;
            }
            translateTransform.X = point.X - PointEraserBoardSettings.PointEraserSize.Width / 2;
            translateTransform.Y = point.Y - PointEraserBoardSettings.PointEraserSize.Height / 2;
            // Each move pushes the 500 ms auto-hide further back.
            _autoHideEraserTask.Restart();
        }

        private void CurrentSlide_MouseLeave(object sender, MouseEventArgs e)
        {
            CurrentSlide.RemoveUtilities(EraserCursor);
        }

        private void HideEraserCursor()
        {
            // While the left button is held, the cursor stays visible and the check is scheduled
            // again.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _autoHideEraserTask.Restart();
                return;
            }
            var hideEraser = new DoubleAnimation
            {
                To = 0,
                Duration = TimeSpan.FromMilliseconds(200)
            };
            EraserCursor.BeginAnimation(UIElement.OpacityProperty, hideEraser);
        }
    }
}
