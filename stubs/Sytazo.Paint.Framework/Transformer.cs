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
            _slide.RaiseEvent(new TransformRoutedEventArgs(TransformStartedEvent, _slide, Targets(target)) { PrimaryBehavior = behavior, CurrentBehavior = behavior });
        }

        public void PerformTransform(Vector offsetToOrigin)
        {
            if (_target == null)
            {
                return;
            }

            _slide.RaiseEvent(new TransformRoutedEventArgs(TransformDeltaEvent, _slide, Targets(_target)) { PrimaryBehavior = _behavior, CurrentBehavior = _behavior });
        }

        public void PerformTransform(double angle, double length) => PerformTransform(new Vector(angle, length));

        public void CompleteTransform(bool isCanceled = false)
        {
            if (_target == null)
            {
                return;
            }

            var target = _target;
            _target = null;
            IsTransforming = false;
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

        private static IList<Element> Targets(object target) => target switch
        {
            Element element => new[] { element },
            IEnumerable<Element> elements => elements.ToList(),
            SelectionBoxs.ISelectionOperator selection => selection.SelectedElements.ToList(),
            _ => Array.Empty<Element>()
        };
    }
}
