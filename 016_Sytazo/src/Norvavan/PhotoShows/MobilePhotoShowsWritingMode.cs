/*
 * Draws ink strokes that a mobile sender streams as touch positions onto the board's current
 * slide. Position batches are moved to the dispatcher thread, mapped into slide coordinates and
 * optionally smoothed by a Bezier point generator; down, move and up events then drive an ink
 * generator keyed by ink id. A stroke in progress is shown as wet ink through a WetInkRenderer
 * overlay; once completed it leaves the overlay, is added to the slide and is recorded for undo. A
 * two-second timer, restarted by each batch, completes strokes left unfinished when messages stop
 * arriving.
 */
using Sytazo.Contracts;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Threading;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Threading;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class MobilePhotoShowsWritingMode
    {
        private readonly Board _board;
        private readonly BezierStrokePointGenerator _pointGenerator;
        private readonly InkGenerator _generator;
        private readonly WetInkRenderer _renderer;
        private readonly DispatcherTimer _timer;

        public MobilePhotoShowsWritingMode(Board board)
        {
            _board = board ?? throw new System.ArgumentNullException(nameof(board));
            _pointGenerator = new BezierStrokePointGenerator();
            _generator = new InkGenerator();
            _renderer = new WetInkRenderer(board);
            _timer = new DispatcherTimer(DispatcherPriority.Normal, board.Dispatcher)
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            _timer.Tick += this.Timer_Tick;
        }

        /// <summary>
        /// Write-only flag: setting it publishes the receiving state to the view model, and setting
        /// it true restarts the timer, so the timer only fires after two seconds without a new
        /// batch. Setting it false does not stop the timer.
        /// </summary>
        private bool IsWriting
        {
            set
            {
                PhotoShowsViewModel.Instance.IsReceivingContinuasOperation = value;
                if (value)
                {
                    _timer.Stop();
                    _timer.Start();
                }
            }
        }

        #region NotifyListener

        internal void Start()
        {
            // Stopping first keeps repeated Start calls from registering each handler twice.
            this.Stop();
            var notify = Composition.Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther;
            notify.RegisterNotify<ReplyInfo>("ReplyStartAnnotating", OnReplyStartAnnotating);
            notify.RegisterNotify<ReplyInfo>("ReplyStopAnnotating", OnReplyStopAnnotating);
            notify.RegisterNotify<UpdateAnnotationPositionInfo>("UpdateAnnotationPosition", OnUpdateAnnotationPosition);
            notify.RegisterNotify<ClearAnnotationsInfo>("ClearAnnotations", OnClearAnnotations);
        }

        internal void Stop()
        {
            var notify = Composition.Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther;
            notify.UnregisterNotify<ReplyInfo>("ReplyStartAnnotating", OnReplyStartAnnotating);
            notify.UnregisterNotify<ReplyInfo>("ReplyStopAnnotating", OnReplyStopAnnotating);
            notify.UnregisterNotify<UpdateAnnotationPositionInfo>("UpdateAnnotationPosition", OnUpdateAnnotationPosition);
            notify.UnregisterNotify<ClearAnnotationsInfo>("ClearAnnotations", OnClearAnnotations);
        }

        #endregion

        #region OnNotify
        private async void OnClearAnnotations(ClearAnnotationsInfo e)
        {
            // If the current slide has no elements, nothing is cleared and no reply is sent.
            if (_board.CurrentSlide.Elements.Count > 0)
            {
                try
                {
                    // Clearing goes through the view model's board, while the element check above
                    // uses this mode's own board.
                    await PhotoShowsViewModel.Instance.Board.ClearAnnotationsAsync(e.Action).ConfigureAwait(true);
                    // Success replies with code 0 and "Ok"; a failure replies with -1, the
                    // exception and the handler name.
                    MobileMessageReplyingExtensions.AnnotationReply("ReplyClearAnnotations", e.TraceID, 0, "Ok");
                }
                catch (Exception t)
                {
                    MobileMessageReplyingExtensions.AnnotationReply("ReplyClearAnnotations", e.TraceID, -1, t, nameof(OnClearAnnotations));
                }
            }
        }

        /// <summary>
        /// These replies are subscribed in Start but ignored.
        /// </summary>
        private void OnReplyStartAnnotating(ReplyInfo e) { }
        private void OnReplyStopAnnotating(ReplyInfo e) { }

        private async void OnUpdateAnnotationPosition(UpdateAnnotationPositionInfo e)
        {
            // Everything after this point runs on the board's dispatcher thread.
            await _board.Dispatcher.ResumeForegroundAsync();
            UpdateAnnotationPosition(e);
        }

        private void UpdateAnnotationPosition(UpdateAnnotationPositionInfo e)
        {
            // A batch without positions is rejected before the writing flag is set.
            if (e.AnnotationPositions is null)
            {
                throw new MemberNullException(nameof(UpdateAnnotationPositionInfo.AnnotationPositions));
            }

            // Each batch marks writing and restarts the idle timer.
            this.IsWriting = true;
            foreach (var positionInfo in e.AnnotationPositions)
            {
                var x = _board.CurrentSlide.MessageXToSlideX(positionInfo.X);
                var y = _board.CurrentSlide.MessageYToSlideY(positionInfo.Y);
                switch (positionInfo.Type)
                {
                    case PhotoShowsMessageExtensions.TouchDown:
                        // The Bezier setting is read at each touch-down, so a configuration change
                        // takes effect from the next stroke.
                        _pointGenerator.IsEnabled = InteractiveData.InjectAgency.AppConfigurator.Of<PhotoShowsConfiguration>().UseBezierInterpolation;
                        var startPoint = _pointGenerator.Start(new Point(x, y));
                        this.Down(positionInfo.Ink, startPoint.X, startPoint.Y, positionInfo.InkAttributes);
                        break;
                    case PhotoShowsMessageExtensions.TouchMove:
                        // Next and End return a sequence of points for each input position, and
                        // each point is forwarded in order.
                        foreach (var previewPoint in this._pointGenerator.Next(new Point(x, y)))
                        {
                            this.Move(positionInfo.Ink, previewPoint.X, previewPoint.Y);
                        }
                        break;
                    case PhotoShowsMessageExtensions.TouchUp:
                        foreach (var previewPoint in this._pointGenerator.End(new Point(x, y)))
                        {
                            this.Up(positionInfo.Ink, previewPoint.X, previewPoint.Y);
                        }
                        break;
                    // Unknown position types are skipped.
                    default: break;
                }
            }
        }

        private void Down(string id, double x, double y, InkAttributesInfo inkAttributes)
        {
            // 将前一笔已完成但还在渲染的笔迹渲染完成
            if (_generator.TryComplete(id, out var previousInk))
            {
                RemoveInkFromLayer(previousInk);
                AddToSlide(previousInk);
            }
            // Stroke appearance comes only from the attributes sent with the touch-down; move and
            // up messages carry none.
            var settings = _board.InkAttributesToBoardSettings(inkAttributes);
            var ink = this._generator.Start(id, x, y, settings);
            AddInkToLayer(ink);
        }

        private void Move(string id, double x, double y)
        {
            // When AppendPoint returns null, the point is appended to the slide ink with the same
            // id, if there is one, instead of the wet layer.
            var ink = this._generator.AppendPoint(id, x, y);
            if (ink is null)
            {
                UpdateInkOnSlide(id, x, y);
            }
            else
            {
                UpdateInkOnLayer(ink);
            }
        }

        private void Up(string id, double x, double y)
        {
            // The last point is appended before Complete so that it belongs to the committed
            // stroke.
            this._generator.AppendPoint(id, x, y);
            var ink = this._generator.Complete(id);
            if (ink is null)
            {
                UpdateInkOnSlide(id, x, y);
            }
            else
            {
                this.RemoveInkFromLayer(ink);
                this.AddToSlide(ink);
            }
            // The writing flag is cleared only when no stroke remains in the generator; the timer
            // is not stopped here.
            if (_generator.IsEmpty)
            {
                this.IsWriting = false;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            // The timer stops itself, so it fires once per idle period, and every pending ink
            // moves from the wet layer to the slide.
            foreach (var ink in _generator.CompleteAll())
            {
                RemoveInkFromLayer(ink);
                AddToSlide(ink);
            }
        }

        private void AddInkToLayer(Ink ink)
        {
            // With RealTime curve fitting the wet stroke is already smoothed while it is being
            // drawn.
            if (InteractiveData.InjectAgency.AppConfigurator.Of<PhotoShowsConfiguration>().InkFitToCurve is ActionMoment.RealTime)
            {
                ink.InnerStroke.DrawingAttributes.FitToCurve = true;
            }
            _renderer.Render(ink);
        }

        private void UpdateInkOnLayer(Ink ink)
        {
            _renderer.Render(ink);
        }

        private void RemoveInkFromLayer(Ink ink)
        {
            _renderer.Complete(ink);
        }

        private void AddToSlide(Ink ink)
        {
            // Any curve-fit setting other than the default value, RealTime included, smooths the
            // committed stroke.
            if (InteractiveData.InjectAgency.AppConfigurator.Of<PhotoShowsConfiguration>().InkFitToCurve != default(ActionMoment))
            {
                ink.InnerStroke.DrawingAttributes.FitToCurve = true;
            }
            var slide = _board.CurrentSlide;
            slide.Add(ink);
            // Recording the add lets it be undone.
            _board.UndoRedoProvider.Insert(new AddInksOperation(ink.Id, slide, new[] { ink }));
        }

        private Ink UpdateInkOnSlide(string id, double x, double y)
        {
            // Finds the first ink on the current slide whose id matches ordinally; if none
            // matches, the point is dropped and null is returned.
            var ink = _board.CurrentSlide.Elements.OfType<Ink>().FirstOrDefault(a => string.Equals(a.Id, id, System.StringComparison.Ordinal));
            ink?.InnerStroke.StylusPoints.Add(new StylusPoint(x, y));
            return ink;
        }
        #endregion
    }
}
