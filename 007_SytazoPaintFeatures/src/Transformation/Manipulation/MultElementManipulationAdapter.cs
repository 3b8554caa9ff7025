/*
 * Moves, scales and rotates a non-empty set of elements as one unit, coordinated with the slide's
 * first selection operator. NotifyStarted captures that operator and copies its bounds and
 * rotation. Apply then advances those values through the caller's delegate, pushes the new bounds
 * to the operator and applies the same delegates to each target. NotifyCompleted reports
 * completion and releases the operator. Outside a started/completed pair, Apply returns without
 * doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Mathematics;
using Sytazo.Windows.Mathematics.Geometries;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <inheritdoc cref="IElementManipulationAdapter" />
    /// <summary>
    ///     多元素软件盒的操作逻辑
    /// </summary>
    public class MultElementManipulationAdapter : IElementManipulationAdapter
    {
        /// <inheritdoc />
        public MultElementManipulationAdapter([NotNull] IReadOnlyList<Element> elements)
        {
            // A non-empty list is required because CurrentSlide and AlignAngle both read the first
            // target.
            if (elements == null) throw new ArgumentNullException(nameof(elements));
            if (elements.Count == 0) throw new ArgumentException("MultElementManipulationAdapter的elements参数不允许为空");
            Targets = elements;
        }

        /// <summary>
        /// The slide is resolved from the first target only.
        /// </summary>
        private Slide CurrentSlide => Slide.GetSlide(Targets.First());

        public IInputElement EventContainer => null;

        public object EventSender { get; private set; }

        public IReadOnlyList<Element> Targets { get; private set; }

        public Rect Bounds { get; private set; }

        public double Rotation { get; private set; }

        public bool IsSelected => true;

        public PermittedTransforms PermittedTransform => Targets.GetPermittedTransform();

        public bool CanManipulate => true;

        /// <summary>
        /// Cloning is allowed only when every target allows it.
        /// </summary>
        public bool CanClone => Targets.All(x => x.GetCanClone());

        public bool IsManipulationEnabled { get; set; }

        public event EventHandler<ManipulationStartingEventArgs> ManipulationStarting;

        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

        public event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting;

        public event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback;

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        /// <summary>
        /// Set by NotifyStarted and cleared by NotifyCompleted. It can also stay null when the
        /// slide has no selection operator.
        /// </summary>
        private ISelectionOperator _operator = null;

        public void Apply(Func<Rect, double, Tuple<Rect, double>> apply,
            Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            if (_operator == null)
                return;
            // The delegate receives the current box and angle. For example, if it returns the same
            // box with Rotation plus 10, both values are stored here. Only the bounds are pushed
            // to the operator, and each element then runs the same delegates through
            // ElementManipulationAdapter.
            var (bounds, r) = apply(Bounds, Rotation);
            Bounds = bounds;
            Rotation = r;
            _operator.Bounds = bounds;
            foreach (var element in Targets)
            {
                ElementManipulationAdapter.ApplyElementTransform(element, apply, applyRender);
            }
        }

        /// <inheritdoc />
        /// <summary>
        ///     将选择框角度对齐至水平。<br />
        ///     多图元的内容操作专用
        /// </summary>
        /// <param name="align">对齐方式 值 = 对齐至此角度，委托 = 回调报告角度</param>
        public void AlignAngle(Action<double, Action<double>> align)
        {
            // The first target's rotation is the reference. Alignment runs only when every target
            // matches it within 1e-05, and otherwise align is never called.
            var rotation =
                Targets.First().TransformedRotation();
            // The pivot is taken from Bounds before the callback runs, so every element rotates
            // about the same center.
            var center = Bounds.Center();
            if (Targets
                .All(x => Nearly.Equals(x.TransformedRotation(), rotation, 1e-05)))
                align(rotation, angle =>
                {
                    // For example, a shared rotation of 30 and a reported angle of 0 give -30.
                    // Each element is rotated by -30 about the box center, with zero translation
                    // and unit scale.
                    var toRotate = angle - rotation;
                    foreach (var e in Targets)
                    {
                        ElementManipulationAdapter.ApplyElementTransform(e, (bounds, r) => new Tuple<Rect, double>(bounds, r + toRotate),
                            permitted => new Tuple<ManipulationDelta, Point>(new ManipulationDelta(new Vector(0, 0), toRotate, new Vector(1, 1), default), center));
                    }
                });
        }

        /// <inheritdoc />
        public void NotifyStarted(TransformRoutedEventArgs args)
        {
            // Only the first selection operator is used. If there is none, no start is reported
            // and Bounds and Rotation keep their previous values.
            _operator = CurrentSlide.GetSelectionOperators().FirstOrDefault();
            if (_operator != null)
            {
                Bounds = _operator.Bounds;
                Rotation = _operator.Rotation;
                _operator.NotifyTransformStarted(new TransformRoutedEventArgs(
                    Transformer.TransformStartedEvent,
                    CurrentSlide,
                    Targets,
                    args.PrimaryBehavior,
                    args.CurrentBehavior));
            }
        }

        /// <inheritdoc />
        public void NotifyCompleted()
        {
            // When no operator was captured, nothing is reported. The field is cleared either way,
            // so later Apply calls do nothing until the next start.
            _operator?.NotifyTransformCompleted(new TransformRoutedEventArgs(
                Transformer.TransformCompletedEvent,
                CurrentSlide,
                Targets));
            _operator = null;
        }
    }
}
