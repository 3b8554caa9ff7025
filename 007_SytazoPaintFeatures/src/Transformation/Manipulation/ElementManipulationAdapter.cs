/*
 * Adapts one slide element to manipulation input: its manipulation events are forwarded straight
 * to the element, and callers pass two transform callbacks through Apply or AlignAngle, of which
 * ApplyElementTransform runs exactly one. One callback edits the element's bounds and rotation
 * properties, the other yields a manipulation delta that becomes an appended render matrix.
 * NotifyStarted and NotifyCompleted bracket a gesture: they suspend and resume the slide's key
 * events, snapshot the transformed bounds and rotation, and inform the slide's first selection
 * operator.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Mathematics.Geometries;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Features.Settings;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    public class ElementManipulationAdapter : IElementManipulationAdapter
    {
        private readonly Slide _slide;
        private readonly Element _owner;

        public ElementManipulationAdapter([NotNull] Slide slide, [NotNull] Element element)
        {
            _slide = slide;
            _owner = element;
            // Targets always holds exactly this one element.
            Targets = new Element[] { element };
        }

        public IInputElement? EventContainer => null;

        public object EventSender => _owner;

        public IReadOnlyList<Element> Targets { get; }

        /// <summary>
        /// 操作开始或结束时记录的变换后边界
        /// </summary>
        public Rect Bounds { get; private set; }
        
        /// <summary>
        /// 操作开始或结束时记录的变换后角度
        /// </summary>
        public double Rotation { get; private set; }

        /// <summary>
        /// Both callbacks are passed on, but only one runs, chosen by ApplyElementTransform from
        /// the board settings and the element's permitted transforms.
        /// </summary>
        public void Apply(Func<Rect, double, Tuple<Rect, double>> apply,
                          Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            ApplyElementTransform(_owner, apply, applyRender);
        }

        public void AlignAngle(Action<double, Action<double>> align)
        {
            // align receives the current transformed rotation and a callback taking a target
            // angle; the callback rotates by the difference, so with current 30 and target 45,
            // toRotate is 15, which is either added to the Rotation property or applied as a
            // 15-degree render rotation about the centre of the transformed bounds, with zero
            // translation and unit scale.
            align(_owner.TransformedRotation(), angle =>
            {
                var toRotate = angle - _owner.TransformedRotation();
                ApplyElementTransform(_owner, (bounds, rotation) =>
                {
                    return Tuple.Create(bounds, rotation + toRotate);
                }, permitted =>
                {
                    var delta = new ManipulationDelta(new Vector(), toRotate, new Vector(1, 1), new Vector());
                    var rotationCenter = _owner.TransformedBounds().Center();
                    return Tuple.Create(delta, rotationCenter);
                });
            });
        }
        
        /// <summary>
        /// 元素的选中状态
        /// </summary>
        public bool IsSelected => _owner.GetIsSelected();
        
        /// <summary>
        /// 获取元素允许的操作
        /// </summary>
        public PermittedTransforms PermittedTransform => _owner.GetPermittedTransform();

        /// <summary>
        /// False when the element is locked or permits no transform at all.
        /// </summary>
        public bool CanManipulate => !(_owner.GetIsLocked() || _owner.GetPermittedTransform() == PermittedTransforms.None);

        /// <summary>
        /// 指示是否可以克隆元素
        /// </summary>
        public bool CanClone => _owner.GetCanClone();
        
        /// <summary>
        /// 启动时调用
        /// </summary>
        public void NotifyStarted(TransformRoutedEventArgs args)
        {
            // Key events stay suspended until NotifyCompleted resumes them, so each start needs a
            // matching completion.
            _slide.SuspendKeyEvents();
            Bounds = _owner.TransformedBounds();
            Rotation = _owner.TransformedRotation();
            var selectionOperator = _slide.GetSelectionOperators().FirstOrDefault();
            // Only the slide's first selection operator is told, and only when some of its
            // selected elements are among those being transformed.
            if (selectionOperator is not null && selectionOperator.SelectedElements.Intersect(args.TransformingElements).Any())
            {
                selectionOperator.NotifyTransformStarted(new ManipulateStartRoutedEventArgs(args.Slide, args.TransformingElements));
            }
        }
        
        /// <summary>
        /// 结束时调用
        /// </summary>
        public void NotifyCompleted()
        {
            _slide.ResumeKeyEvents();
            Bounds = _owner.TransformedBounds();
            Rotation = _owner.TransformedRotation();
            var selectionOperator = _slide.GetSelectionOperators().FirstOrDefault();
            // Unlike NotifyStarted, the end event reports the slide's currently selected elements
            // rather than the transforming ones, and selection boxes are refreshed only when the
            // operator was notified.
            var selectedElements = _slide.GetSelectedElements().ToArray();
            if (selectionOperator is not null && selectionOperator.SelectedElements.Intersect(selectedElements).Any())
            {
                var eventArgs = new ManipulateEndRoutedEventArgs(_slide, selectedElements);
                selectionOperator.NotifyTransformCompleted(eventArgs);
                _slide.RefreshSelectionBoxes();
            }
        }
        
        /// <summary>
        /// 用这个属性控制元素可以操作。
        /// <br />
        /// 代替 UIElement.IsManipulationEnabled 属性
        /// </summary>
        public bool IsManipulationEnabled
        {
            get => (bool)_owner.GetValue(UIElement.IsManipulationEnabledProperty);
            set
            {
                // Clearing rather than setting false lets the property fall back to its default or
                // to a value from another source such as a style.
                if (value)
                    _owner.SetValue(UIElement.IsManipulationEnabledProperty, true);
                else
                    _owner.ClearValue(UIElement.IsManipulationEnabledProperty);
            }
        }

        /// <summary>
        /// Adding and removing go straight to the element's own UIElement events, so handlers
        /// receive the element as sender.
        /// </summary>
        public event EventHandler<ManipulationStartingEventArgs> ManipulationStarting
        {
            add => _owner.ManipulationStarting += value; // UIElement
            remove => _owner.ManipulationStarting -= value;
        }

        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted
        {
            add => _owner.ManipulationStarted += value;   // UIElement
            remove => _owner.ManipulationStarted -= value;
        }

        public event EventHandler<ManipulationInertiaStartingEventArgs> ManipulationInertiaStarting
        {
            add => _owner.ManipulationInertiaStarting += value; // UIElement
            remove => _owner.ManipulationInertiaStarting -= value;
        }

        public event EventHandler<ManipulationBoundaryFeedbackEventArgs> ManipulationBoundaryFeedback
        {
            add => _owner.ManipulationBoundaryFeedback += value; // UIElement
            remove => _owner.ManipulationBoundaryFeedback -= value;
        }

        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta
        {
            add => _owner.ManipulationDelta += value; // UIElement
            remove => _owner.ManipulationDelta -= value;
        }

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted
        {
            add => _owner.ManipulationCompleted += value; // UIElement
            remove => _owner.ManipulationCompleted -= value;
        }

        public static void ApplyElementTransform(Element element, Func<Rect, double, Tuple<Rect, double>> apply,
                                          Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> applyRender)
        {
            var permitted = element.GetPermittedTransform();
            // The render-matrix path is taken only when the board setting enables element
            // transforms and the element permits RenderTransform; otherwise the
            // bounds-and-rotation callback runs, even if the RenderTransform flag is set.
            if (element.GetSettings<ElementBoardSettings>().IsElementTransformEnabled && permitted.HasFlag(PermittedTransforms.RenderTransform))
            {
                TransformElement(element, permitted, applyRender);
            }
            else
            {
                TransformElement(element, permitted, apply);
            }
        }
        
        private static void TransformElement(Element element, PermittedTransforms permitted,
                                      Func<PermittedTransforms, Tuple<ManipulationDelta, Point>> apply)
        {
            var x = 0d;
            var y = 0d;
            var (deltaManipulation, rotationCenter) = apply(permitted);
            // The new matrix starts as identity and translation is applied first, so the later
            // scale and rotation about the centre also act on the translated position: a translate
            // of (10,0) followed by scale 2 about (0,0) moves a point at the origin to (20,0).
            // With x and y zero, the centre is used unchanged.
            var matrix = new Matrix();
            matrix.Translate(deltaManipulation.Translation.X, deltaManipulation.Translation.Y);
            matrix.ScaleAt(deltaManipulation.Scale.X, deltaManipulation.Scale.Y, rotationCenter.X - x, rotationCenter.Y - y);
            matrix.RotateAt(deltaManipulation.Rotation, rotationCenter.X - x, rotationCenter.Y - y);
            var transform = element.Transform;
            // Appending places this delta after the element's existing transform, so it acts in
            // already-transformed coordinates; the combined value is then assigned back.
            transform.Append(matrix);
            element.Transform = transform;
        }
        
        private static void TransformElement(Element element, PermittedTransforms permitted,
                                      Func<Rect, double, Tuple<Rect, double>> apply)
        {
            // The callback gets the element's Bounds and Rotation properties, not the transformed
            // values. Resize accepts the new rectangle whole; Move alone keeps only its location
            // with the current size; with neither flag the bounds stay as they were. Rotation is
            // set independently when Rotate is permitted.
            var (bounds, rotation) = apply(element.Bounds, element.Rotation);
            if (permitted.HasFlag(PermittedTransforms.Resize))
            {
                element.Bounds = bounds;
            }
            else if (permitted.HasFlag(PermittedTransforms.Move))
            {
                element.Bounds = new Rect(bounds.Location, element.Bounds.Size);
            }
            if (permitted.HasFlag(PermittedTransforms.Rotate))
            {
                element.Rotation = rotation;
            }
        }
    }
}
