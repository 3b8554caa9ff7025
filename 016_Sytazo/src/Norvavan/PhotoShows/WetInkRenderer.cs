/*
 * Shows in-progress strokes on one Canvas that sits in a slide's utility layer while it holds ink
 * and is detached once it is empty. Render adds an ink to the canvas, attaching the canvas first
 * if needed, or redraws an ink that is already there; Complete removes the ink and detaches the
 * canvas when the last one leaves. The slide holding the canvas is remembered by hash code and id,
 * so after the current slide changes the canvas can be moved off the old slide or removed from it.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using System.Windows;
using System.Windows.Controls;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class WetInkRenderer
    {
        private readonly Board _board;
        private readonly Canvas _canvas; // 当前需要渲染湿笔迹的Canvas
        /// <summary>
        /// Hash code and id of the slide that holds the canvas; both are reset to null on detach.
        /// </summary>
        private (int? HashCode, string SlideId) _lastRenderingSlide;
        /// <summary>
        /// True from attaching the canvas until it is detached again.
        /// </summary>
        private bool _isRendering;

        public WetInkRenderer(Board board)
        {
            _board = board ?? throw new System.ArgumentNullException(nameof(board));
            _canvas = new Canvas();
        }

        internal void Render(Ink ink)
        {
            var canvas = _canvas;
            if (!canvas.Children.Contains(ink))
            {
                EnsureCanvasRenderred();
                canvas.Children.Add(ink);
            }
            else
            {
                ink.InvalidateVisual();
            }
        }

        internal void Complete(Ink ink)
        {
            var canvas = _canvas;
            if (canvas.Children.Contains(ink))
            {
                canvas.Children.Remove(ink);
                RemoveCanvasIfPossible();
            }
        }

        private void EnsureCanvasRenderred()
        {
            // Attaching happens once per rendering session; if the current slide changes during a
            // session, the canvas stays where it is until the session ends.
            if (!_isRendering)
            {
                _isRendering = true;
                var canvas = _canvas;
                if (canvas.Parent is null)
                {
                    var slide = _board.CurrentSlide;
                    _lastRenderingSlide = (slide.GetHashCode(), slide.Id);
                    _board.CurrentSlide.AddUtilities(canvas);
                }
                else
                {
                    // The canvas still has a parent: it is taken off the remembered slide or,
                    // failing that, off any Panel parent, and then attached to the current slide.
                    var slide = _board.CurrentSlide;
                    var oldSlide = _lastRenderingSlide;
                    var (hashCode, id) = (slide.GetHashCode(), slide.Id);
                    var oldSlide2 = _board.GetSlideById(oldSlide.SlideId);
                    if (oldSlide2 is { } && oldSlide2.ContainsUtilities(canvas))
                    {
                        oldSlide2.RemoveUtilities(canvas);
                        _lastRenderingSlide = (hashCode, id);
                        slide.AddUtilities(canvas);
                    }
                    else if (canvas.Parent is Panel parent)
                    {
                        parent.Children.Remove(canvas);
                        _lastRenderingSlide = (hashCode, id);
                        slide.AddUtilities(canvas);
                    }
                    else
                    {
                        throw new System.InvalidOperationException($"试图渲染湿笔迹时出现问题，画布已被 Slide（{hashCode}, {id}）使用，而非当前 Slide （{oldSlide.HashCode}, {oldSlide.SlideId}）。");
                    }
                }
            }
        }

        private void RemoveCanvasIfPossible()
        {
            if (_isRendering)
            {
                var canvas = _canvas;
                // The canvas is detached only after its last ink has been removed.
                if (canvas.Children.Count is 0)
                {
                    try
                    {
                        // The canvas is removed from the current slide, or else from the
                        // remembered slide if that slide still holds it.
                        if (_board.CurrentSlide.ContainsUtilities(canvas))
                        {
                            _board.CurrentSlide.RemoveUtilities(canvas);
                        }
                        else
                        {
                            var oldSlideId = _lastRenderingSlide.SlideId;
                            if (oldSlideId is not null)
                            {
                                var oldSlide = _board.GetSlideById(oldSlideId);
                                if (oldSlide is { } && oldSlide.ContainsUtilities(canvas))
                                {
                                    oldSlide.RemoveUtilities(canvas);
                                    return;
                                }
                            }
                            // If neither slide holds the canvas, an exception is queued on the
                            // dispatcher rather than thrown here, so this call still completes and
                            // resets its state.
                            _ = _board.Dispatcher.InvokeAsync(() => throw new System.InvalidOperationException());
                        }
                    }
                    finally
                    {
                        // The state resets on every path, including the early return, so the next
                        // Render attaches the canvas again.
                        _isRendering = false;
                        _lastRenderingSlide = (null, null);
                    }
                }
            }
        }
    }
}
