// Stand-in for Sytazo.Paint.Framework.Transformer (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Drives a transform (move, scale, rotate) of elements or a selection on a slide.
    /// </summary>
    public class Transformer
    {
        public static readonly RoutedEvent TransformStartedEvent = EventManager.RegisterRoutedEvent(
            "TransformStarted", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        public static readonly RoutedEvent TransformDeltaEvent = EventManager.RegisterRoutedEvent(
            "TransformDelta", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        public static readonly RoutedEvent TransformAppendedEvent = EventManager.RegisterRoutedEvent(
            "TransformAppended", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        public static readonly RoutedEvent TransformCompletedEvent = EventManager.RegisterRoutedEvent(
            "TransformCompleted", RoutingStrategy.Bubble, typeof(TransformRoutedEventHandler), typeof(Transformer));

        private static readonly DependencyProperty TransformerProperty = DependencyProperty.RegisterAttached(
            "Transformer", typeof(Transformer), typeof(Transformer), new PropertyMetadata(null));

        private readonly Slide _slide;
        private object? _target;
        private TransformBehavior _behavior;
        private Dictionary<Element, (Rect Bounds, double Rotation)> _start = new Dictionary<Element, (Rect, double)>();

        private Transformer(Slide slide) => _slide = slide;

        public bool IsTransforming { get; set; }

        public static Transformer GetTransformer(DependencyObject element)
        {
            var slide = element as Slide ?? Slide.GetSlide(element) ?? new Slide();
            if (slide.GetValue(TransformerProperty) is not Transformer transformer)
            {
                transformer = new Transformer(slide);
                slide.SetValue(TransformerProperty, transformer);
            }

            return transformer;
        }

        public void StartTransform(object target, TransformBehavior behavior, TransformStepKind stepKind = TransformStepKind.None, bool newHistoryUnit = true)
        {
            _target = target;
            _behavior = behavior;
            IsTransforming = true;
            _start = Targets(target).Distinct().ToDictionary(x => x, x => (x.Bounds, x.Rotation));
            _slide.RaiseEvent(new TransformRoutedEventArgs(TransformStartedEvent, _slide, Targets(target)) { PrimaryBehavior = behavior, CurrentBehavior = behavior });
        }

        /// <summary>
        /// Moves (or, for scale behaviours, resizes by the dragged edges) the targets by the offset from the start.
        /// </summary>
        public void PerformTransform(Vector offsetToOrigin)
        {
            if (_target == null)
            {
                return;
            }

            foreach (var pair in _start)
            {
                pair.Key.Bounds = Apply(pair.Value.Bounds, offsetToOrigin, _behavior);
            }

            _slide.RaiseEvent(new TransformRoutedEventArgs(TransformDeltaEvent, _slide, Targets(_target)) { PrimaryBehavior = _behavior, CurrentBehavior = _behavior });
        }

        /// <summary>
        /// Rotates the targets by <paramref name="angle"/> degrees from their start rotation.
        /// </summary>
        public void PerformTransform(double angle, double length)
        {
            if (_target == null)
            {
                return;
            }

            foreach (var pair in _start)
            {
                pair.Key.Rotation = pair.Value.Rotation + angle;
            }

            _slide.RaiseEvent(new TransformRoutedEventArgs(TransformDeltaEvent, _slide, Targets(_target)) { PrimaryBehavior = _behavior, CurrentBehavior = _behavior });
        }

        public void CompleteTransform(bool isCanceled = false)
        {
            if (_target == null)
            {
                return;
            }

            var target = _target;
            _target = null;
            IsTransforming = false;
            if (isCanceled)
            {
                foreach (var pair in _start)
                {
                    pair.Key.Bounds = pair.Value.Bounds;
                    pair.Key.Rotation = pair.Value.Rotation;
                }
            }
            _slide.RaiseEvent(new TransformRoutedEventArgs(TransformCompletedEvent, _slide, Targets(target)) { PrimaryBehavior = _behavior, CurrentBehavior = _behavior });
        }

        /// <summary>
        /// Applies a manipulation delta to bounds and rotation around <paramref name="origin"/>.
        /// </summary>
        public static void Transform(ref Rect bounds, ref double rotation, ManipulationDelta delta, Point origin)
        {
            var matrix = GetTransformMatrix(delta, origin);
            var center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            var newCenter = matrix.Transform(center);
            var width = bounds.Width * delta.Scale.X;
            var height = bounds.Height * delta.Scale.Y;
            bounds = new Rect(newCenter.X - width / 2, newCenter.Y - height / 2, width, height);
            rotation += delta.Rotation;
        }

        public static Matrix GetTransformMatrix(ManipulationDelta delta, Point origin)
        {
            var matrix = Matrix.Identity;
            matrix.ScaleAt(delta.Scale.X, delta.Scale.Y, origin.X, origin.Y);
            matrix.RotateAt(delta.Rotation, origin.X, origin.Y);
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            return matrix;
        }

        private static Rect Apply(Rect bounds, Vector offset, TransformBehavior behavior)
        {
            double left = bounds.Left, top = bounds.Top, right = bounds.Right, bottom = bounds.Bottom;
            const TransformBehavior leftEdge = TransformBehavior.ScaleLeft | TransformBehavior.ScaleLeftTop | TransformBehavior.ScaleLeftBottom
                                               | TransformBehavior.ScaleLeftCenter | TransformBehavior.ScaleTopLeft | TransformBehavior.ScaleBottomLeft | TransformBehavior.StretchLeft;
            const TransformBehavior rightEdge = TransformBehavior.ScaleRight | TransformBehavior.ScaleRightTop | TransformBehavior.ScaleRightBottom
                                                | TransformBehavior.ScaleRightCenter | TransformBehavior.ScaleTopRight | TransformBehavior.ScaleBottomRight | TransformBehavior.StretchRight;
            const TransformBehavior topEdge = TransformBehavior.ScaleTop | TransformBehavior.ScaleLeftTop | TransformBehavior.ScaleRightTop
                                              | TransformBehavior.ScaleTopCenter | TransformBehavior.ScaleTopLeft | TransformBehavior.ScaleTopRight | TransformBehavior.StretchTop;
            const TransformBehavior bottomEdge = TransformBehavior.ScaleBottom | TransformBehavior.ScaleLeftBottom | TransformBehavior.ScaleRightBottom
                                                 | TransformBehavior.ScaleBottomCenter | TransformBehavior.ScaleBottomLeft | TransformBehavior.ScaleBottomRight | TransformBehavior.StretchBottom;
            if ((behavior & (leftEdge | rightEdge | topEdge | bottomEdge)) == 0)
            {
                bounds.Offset(offset);
                return bounds;
            }

            if ((behavior & leftEdge) != 0) left = Math.Min(left + offset.X, right);
            if ((behavior & rightEdge) != 0) right = Math.Max(right + offset.X, left);
            if ((behavior & topEdge) != 0) top = Math.Min(top + offset.Y, bottom);
            if ((behavior & bottomEdge) != 0) bottom = Math.Max(bottom + offset.Y, top);
            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        private static IList<Element> Targets(object target) => target switch
        {
            Element element => new[] { element },
            IEnumerable<Element> elements => elements.ToList(),
            SelectionBoxs.ISelectionOperator selection => selection.SelectedElements.ToList(),
            _ => Array.Empty<Element>()
        };
    }
}
