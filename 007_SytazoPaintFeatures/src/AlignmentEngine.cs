/*
 * Snaps dragged bounds or points to alignment targets and draws the matching guide lines over a
 * slide. One engine is attached to each board and holds an ordered list of aligners. Prepare must
 * run first: it stores the slide and its alignment settings and lets every aligner precompute
 * against the static and moving elements. The Align overloads take, for each axis, the first
 * aligner in list order that snaps, and return the offsets together with a function that applies
 * them. The Draw overloads instead merge every aligner's hits at the drawing threshold and pass
 * the result to an adorner, which is created on first use and removed by Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Features.Utils;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features
{
    public class AlignmentEngine : IAlignmentEngine
    {
        #region Fields

        /// <summary>
        /// Set by Prepare. The adorner reads it to find the board render source, the adorner layer
        /// and the content scale and offset, so drawing before Prepare has no slide to work with.
        /// </summary>
        private Slide _slide;

        /// <summary>
        /// Stays null until the first DrawAlignResult call. Clear sets it back to null, so the next
        /// draw builds and attaches a new adorner.
        /// </summary>
        private DispatcherLazy<(AdornerLayer, AlignPresenterAdorner)> _presenterAdornerLazy;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an engine and attaches it to the board on the first call, so later calls on the
        /// same board return that same instance.
        /// </summary>
        public static AlignmentEngine Get(Board board)
        {
            if (AlignmentDependencyProperty.GetAlignmentEngine(board) is not AlignmentEngine alignmentEngine)
            {
                alignmentEngine = new AlignmentEngine();
                AlignmentDependencyProperty.SetAlignmentEngine(board, alignmentEngine);
            }

            return alignmentEngine;
        }

        public static void Set(Board board, AlignmentEngine engine)
        {
            AlignmentDependencyProperty.SetAlignmentEngine(board, engine);
        }

        /// <summary>
        /// Returns the shared Empty engine when nothing is attached, so callers never receive null.
        /// Because Empty has no aligners, its Align calls report nothing aligned.
        /// </summary>
        public static AlignmentEngine Get(Slide slide)
        {
            return AlignmentDependencyProperty.GetAlignmentEngine(slide) as AlignmentEngine ?? Empty;
        }

        public static AlignmentEngine Empty { get; }

        /// <summary>
        /// Empty is built through the same private constructor and its aligner list is cleared.
        /// </summary>
        static AlignmentEngine()
        {
            Empty = new AlignmentEngine();
            Empty.Aligners.Clear();
        }

        /// <summary>
        /// Aligner order sets priority. In the Align overloads the first aligner that snaps an axis
        /// wins that axis.
        /// </summary>
        public List<AlignerBase> Aligners { get; } = new List<AlignerBase>();

        private AlignmentEngine()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reading either property forces the lazy value to be created, which attaches the adorner
        /// if it does not exist yet.
        /// </summary>
        private AdornerLayer PresenterAdornerLayer => _presenterAdornerLazy.Value.Item1;

        private AlignPresenterAdorner PresenterAdorner => _presenterAdornerLazy.Value.Item2;

        /// <summary>
        /// Builds the adorner over the board's render source and adds it to the slide's adorner
        /// layer. It throws when no adorner layer exists, which means the slide is not yet in a
        /// visual tree.
        /// </summary>
        private (AdornerLayer, AlignPresenterAdorner) GetAlignPresenterGroup()
        {
            var alignmentPresenter = new AlignPresenterAdorner(Board.GetRenderSource(_slide), this);
            var adornerLayer = AdornerLayer.GetAdornerLayer(_slide);
            if (adornerLayer == null)
            {
                throw new InvalidOperationException("Slide 必须已经显示在可视化树中才可以呈现对齐线。");
            }

            adornerLayer.Add(alignmentPresenter);
            return (adornerLayer, alignmentPresenter);
        }

        /// <summary>
        /// Read by the adorner on every render and passed to each presenter. Prepare refreshes it
        /// from the slide.
        /// </summary>
        internal AlignmentSettings PresenterSettings { get; private set; }

        #endregion

        #region Align

        /// <summary>
        /// Unions the transformed alignment bounds of all the given elements. With no elements the
        /// result stays Rect.Empty.
        /// </summary>
        public Rect GetAlignmentBounds(IEnumerable<Element> elements)
        {
            var alignmentBounds = Rect.Empty;
            foreach (var element in elements)
            {
                alignmentBounds.Union(element.GetTransformedAlignmentBounds());
            }

            return alignmentBounds;
        }

        /// <summary>
        /// Must run before aligning or drawing. The element sequences are materialized once, so
        /// every aligner works on the same collections and no deferred query is enumerated again.
        /// </summary>
        public void Prepare(Slide slide, IEnumerable<Element> staticElements, IEnumerable<Element> operatingElements)
        {
            _slide = slide;
            PresenterSettings = slide.GetSettings<AlignmentSettings>();
            var elements = staticElements as ICollection<Element> ?? staticElements.ToArray();
            var operatingElementCollection = operatingElements as ICollection<Element> ?? operatingElements.ToArray();
            foreach (var aligner in Aligners)
            {
                aligner.Prepair(slide, elements, operatingElementCollection);
            }
        }

        /// <summary>
        /// The aligner lambda ignores its value argument and uses the captured bounds and point.
        /// The apply function shifts any point by the chosen horizontal and vertical offsets.
        /// </summary>
        public AlignResult Align(Rect bounds, Point point)
        {
            return Align(point, (aligner, value) => aligner.Align(bounds, point),
                (result, value) => new Point(result.Horizontal.Offset + value.X, result.Vertical.Offset + value.Y));
        }

        /// <summary>
        /// The apply function moves the rectangle's position by the offsets and keeps the width and
        /// height of the bounds that were aligned.
        /// </summary>
        public AlignResult Align(Rect bounds)
        {
            return Align(bounds, (aligner, value) => aligner.Align(bounds),
                (result, value) => new Rect(
                    result.Horizontal.Offset + value.X,
                    result.Vertical.Offset + value.Y, bounds.Width,
                    bounds.Height));
        }

        /// <summary>
        /// Each rectangle is aligned in turn, and the first rectangle that snaps on an axis fixes
        /// that axis. For example, if the first rect snaps only horizontally and the second snaps
        /// both ways, the horizontal result comes from the first rect and the vertical result from
        /// the second.
        /// </summary>
        public AlignResult Align(params Rect[] boundsArray)
        {
            SingleAlignResult horizontal = null;
            SingleAlignResult vertical = null;
            foreach (var bounds in boundsArray)
            {
                var alignResult = Align(bounds);
                if (alignResult.Horizontal.IsAligned && horizontal == null)
                {
                    horizontal = alignResult.Horizontal;
                }

                if (alignResult.Vertical.IsAligned && vertical == null)
                {
                    vertical = alignResult.Vertical;
                }

                if (horizontal != null && vertical != null)
                {
                    break;
                }
            }

            var result = new AlignResult(horizontal ?? new SingleAlignResult(), vertical ?? new SingleAlignResult());
            // Unlike the single-rect overload, this apply function keeps the size of the rectangle
            // it is given (v) rather than one of the aligned bounds.
            result.SetApplyMethod<Rect>((r, v) => new Rect(r.Horizontal.Offset + v.X, r.Vertical.Offset + v.Y,
                v.Width, v.Height));
            return result;
        }


        /// <summary>
        /// Shared loop for the Align overloads. It stops as soon as both axes have a result. An
        /// axis with no snap gets an empty SingleAlignResult, so the returned result always has
        /// both parts.
        /// </summary>
        private AlignResult Align<T>(T source, Func<AlignerBase, T, AlignResult> align, Func<AlignResult, T, T> apply)
        {
            SingleAlignResult horizontal = null;
            SingleAlignResult vertical = null;
            foreach (var aligner in Aligners)
            {
                var alignResult = align(aligner, source);
                if (alignResult.Horizontal.IsAligned && horizontal == null)
                {
                    horizontal = alignResult.Horizontal;
                }

                if (alignResult.Vertical.IsAligned && vertical == null)
                {
                    vertical = alignResult.Vertical;
                }

                if (horizontal != null && vertical != null)
                {
                    break;
                }
            }

            var result = new AlignResult(horizontal ?? new SingleAlignResult(), vertical ?? new SingleAlignResult());
            result.SetApplyMethod(apply);
            return result;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Drawing always clears any previous guides or replaces them, because DrawAlignResult
        /// either draws the new result or clears the presenter.
        /// </summary>
        public void Draw(Rect bounds)
        {
            DrawCore(aligner => aligner.Align(bounds), _ => { });
        }

        public void Draw(params Rect[] boundsArray)
        {
            // Within each aligner, the hits of every rectangle are merged rather than only the
            // first one, so guides for all the rectangles appear together.
            DrawCore(aligner =>
            {
                var horizontal = new SingleAlignResult();
                var vertical = new SingleAlignResult();
                foreach (var bounds in boundsArray)
                {
                    var alignResult = aligner.Align(bounds);
                    if (alignResult.Horizontal.IsAligned)
                    {
                        horizontal.AlignmentData.Merge(alignResult.Horizontal.AlignmentData);
                    }

                    if (alignResult.Vertical.IsAligned)
                    {
                        vertical.AlignmentData.Merge(alignResult.Vertical.AlignmentData);
                    }
                }

                return new AlignResult(horizontal, vertical);
            }, _ => { });
        }

        /// <summary>
        /// When mergeBoundsEdgeOverPoint is set, every bounds edge that lies within 0.0625 of the
        /// point is added as a line. Top and bottom exclude each other, but left and right are
        /// checked separately. Otherwise only a marker at the point is added.
        /// </summary>
        public void Draw(Rect bounds, Point point, bool mergeBoundsEdgeOverPoint = false)
        {
            DrawCore(aligner => aligner.Align(bounds, point), dc =>
                {
                    if (mergeBoundsEdgeOverPoint)
                    {
                        if (Nearly.Equals(bounds.Top, point.Y, 0.0625))
                        {
                            dc.Merge(new AlignmentLine(bounds.TopLeft, bounds.TopRight), true);
                        }
                        else if (Nearly.Equals(bounds.Bottom, point.Y, 0.0625))
                        {
                            dc.Merge(new AlignmentLine(bounds.BottomLeft, bounds.BottomRight), true);
                        }

                        if (Nearly.Equals(bounds.Left, point.X, 0.0625))
                        {
                            dc.Merge(new AlignmentLine(bounds.TopLeft, bounds.BottomLeft), true);
                        }

                        if (Nearly.Equals(bounds.Right, point.X, 0.0625))
                        {
                            dc.Merge(new AlignmentLine(bounds.TopRight, bounds.BottomRight), true);
                        }
                    }
                    else
                    {
                        dc.Merge(new AlignmentPoint(point), true);
                    }
                }
            );
        }

        /// <summary>
        /// Builds the merged drawing result and then displays it. Drawing never changes element
        /// positions.
        /// </summary>
        private void DrawCore(Func<AlignerBase, AlignResult> doAligning,
            Action<AlignmentDataCollection> mergeData)
        {
            var result = AlignForDrawing(doAligning, mergeData);
            DrawAlignResult(result);
        }

        /// <summary>
        /// A null result is ignored. An unaligned result clears the existing guides instead of
        /// leaving stale ones on screen.
        /// </summary>
        public void DrawAlignResult(AlignResult result)
        {
            if (result == null)
            {
                return;
            }

            _presenterAdornerLazy = _presenterAdornerLazy ?? new DispatcherLazy<(AdornerLayer, AlignPresenterAdorner)>(GetAlignPresenterGroup, DispatcherLazyCreationMode.CurrentThreadOnly);
            if (result.IsAligned)
            {
                PresenterAdorner.Draw(result);
            }
            else
            {
                PresenterAdorner.ClearPresenter();
            }
        }

        /// <summary>
        /// Unlike Align, every aligner contributes to the result. The mergeData callback runs after
        /// each axis merge, so extra shapes such as edge lines or the point marker are added for
        /// each axis that snapped.
        /// </summary>
        private AlignResult AlignForDrawing(Func<AlignerBase, AlignResult> doAligning,
            Action<AlignmentDataCollection> mergeData)
        {
            var horizontal = new SingleAlignResult();
            var vertical = new SingleAlignResult();
            foreach (var aligner in Aligners)
            {
                // Each aligner's threshold is swapped for the drawing threshold for this one call
                // and then restored, so snapping and drawing can use different distances.
                var threshold = aligner.AlignThreshold;
                aligner.AlignThreshold = AlignmentDataCollection.Threshold;

                var alignResult = doAligning(aligner);
                aligner.AlignThreshold = threshold;
                if (alignResult.Horizontal.IsAligned)
                {
                    horizontal.AlignmentData.Merge(alignResult.Horizontal.AlignmentData);
                    mergeData(horizontal.AlignmentData);
                }

                if (alignResult.Vertical.IsAligned)
                {
                    vertical.AlignmentData.Merge(alignResult.Vertical.AlignmentData);
                    mergeData(vertical.AlignmentData);
                }
            }

            return new AlignResult(horizontal, vertical);
        }

        /// <summary>
        /// Does nothing if no guides were ever drawn. Otherwise it clears the drawings, detaches
        /// the adorner from its layer and drops the lazy value.
        /// </summary>
        public void Clear()
        {
            if (_presenterAdornerLazy == null)
            {
                return;
            }

            PresenterAdorner.ClearPresenter();
            PresenterAdornerLayer.Remove(PresenterAdorner);
            _presenterAdornerLazy = null;
        }

        #endregion

        /// <summary>
        /// Draws the current result as a pool of DrawingVisual children, one child per drawn
        /// alignment data item. Children are reused between renders and are not recreated.
        /// </summary>
        private class AlignPresenterAdorner : Adorner
        {
            private readonly AlignmentEngine _owner;
            private AlignResult _renderResult;
            private readonly VisualCollection _childrenPool;
            /// <summary>
            /// Caches the presenter for each data type, including null for types that have no
            /// presenter attribute, so the reflection lookup runs only once per type.
            /// </summary>
            private readonly Dictionary<Type, AlignmentPresenter> _presenters = new Dictionary<Type, AlignmentPresenter>();

            internal AlignPresenterAdorner(
                [Sytazo.Diagnostics.Annotations.NotNull] UIElement adornedElement,
                [Sytazo.Diagnostics.Annotations.NotNull] AlignmentEngine owner) : base(adornedElement ?? throw new ArgumentNullException(nameof(adornedElement)))
            {
                _owner = owner ?? throw new ArgumentNullException(nameof(owner));
                // Visuals added to this collection become children of the adorner, so they are
                // rendered and laid out with it.
                _childrenPool = new VisualCollection(this);
            }

            internal void Draw(AlignResult result)
            {
                _renderResult = result;
                InvalidateVisual();
            }

            internal void ClearPresenter()
            {
                _renderResult = null;
                _childrenPool.Clear();
                InvalidateVisual();
            }

            /// <summary>
            /// Each alignment data item with a presenter is drawn into the visual at the next
            /// index. Afterwards the children that were not used are emptied, and the pool keeps
            /// its size.
            /// </summary>
            protected sealed override void OnRender(DrawingContext context)
            {
                var renderResult = _renderResult;
                if (renderResult == null)
                {
                    return;
                }

                var settings = _owner.PresenterSettings;
                var index = 0;
                // Enumerable.Union joins both axes' data and drops items that compare equal, so
                // the same data is not drawn twice.
                foreach (var data in renderResult.Horizontal.AlignmentData.Union(
                    renderResult.Vertical.AlignmentData))
                {
                    if (!_presenters.TryGetValue(data.GetType(), out var presenter))
                    {
                        var presenterType = data.GetType()
                            .GetCustomAttribute<AlignmentPresenterAttribute>()?.PresenterType;
                        if (presenterType == null)
                        {
                            _presenters.Add(data.GetType(), null);
                            continue;
                        }

                        presenter = (AlignmentPresenter) Activator.CreateInstance(presenterType);
                        _presenters.Add(data.GetType(), presenter);
                    }

                    if (presenter == null)
                    {
                        continue;
                    }

                    // Each presenter receives the slide-to-board coordinate mapping and the
                    // current settings before it draws.
                    presenter.BoardPoint = BoardPoint;
                    presenter.Settings = settings;
                    Draw(index, presenter, data);
                    index++;
                }

                ClearRestDrawing(index);
            }

            private void Draw(int index, AlignmentPresenter presenter, AlignmentData data)
            {
                using (var context = EnsureChildrenIndex<DrawingVisual>(index).RenderOpen())
                {
                    presenter.Draw(context, data);
                }
            }

            /// <summary>
            /// Opening and immediately closing a DrawingVisual's render context replaces its
            /// content with nothing. This blanks the leftover visuals without removing them from
            /// the pool.
            /// </summary>
            private void ClearRestDrawing(int fromThisIndex)
            {
                for (var i = fromThisIndex; i < _childrenPool.Count; ++i)
                {
                    using ((_childrenPool[i] as DrawingVisual)?.RenderOpen())
                    {
                    }
                }
            }

            /// <summary>
            /// Grows the pool with new instances until the index exists. The cast assumes that
            /// every child already in the pool is of type T.
            /// </summary>
            private T EnsureChildrenIndex<T>(int index) where T : Visual, new()
            {
                while (_childrenPool.Count < index + 1)
                {
                    _childrenPool.Add(new T());
                }

                return (T) _childrenPool[index];
            }

            /// <summary>
            /// Maps slide coordinates to board coordinates using the board's content scale and
            /// offset. For example, with scale 2 and offset (10, 5), the point (3, 4) becomes (16,
            /// 13).
            /// </summary>
            private Point BoardPoint(double x, double y)
            {
                var scale = Board.GetContentScale(_owner._slide);
                var offset = Board.GetContentOffset(_owner._slide);
                return new Point(x * scale + offset.X, y * scale + offset.Y);
            }

            /// <summary>
            /// Exposing the pool through these two overrides is what makes WPF render the pooled
            /// visuals as the adorner's children.
            /// </summary>
            protected override int VisualChildrenCount => _childrenPool.Count;

            protected override Visual GetVisualChild(int index)
            {
                return _childrenPool[index];
            }
        }
    }
}
