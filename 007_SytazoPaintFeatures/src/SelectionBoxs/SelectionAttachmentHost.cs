/*
 * Hosts one child laid out over the outline bounds of the slide's selected elements, and hides it
 * while a transform is running. Setting Child subscribes to the owning slide's transform-started,
 * transform-completed and bounds-changed routed events, and replacing or clearing the child
 * unsubscribes them first. Transform start collapses the host, and completion shows it and
 * requests a new layout. A bounds change requests layout only when no transform is running, and
 * arrange then places the child at the selection's current bounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Controls;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 为新的功能预留, 另外校区负责添加到渲染 visual
    /// </summary>
    class SelectionAttachmentHost : Decorator
    {
        /// <summary>
        /// The handlers are kept in fields so the same delegate instances go to both AddHandler and
        /// RemoveHandler.
        /// </summary>
        private readonly TransformRoutedEventHandler _tramsformStartedHandler;
        private readonly TransformRoutedEventHandler _tramsformCompletedHandler;
        private readonly ValueChangedRoutedEventHandler<Rect> _boundsChangedHandler;

        public SelectionAttachmentHost([NotNull]Slide slide)
        {
            Owner = slide ?? throw new ArgumentNullException(nameof(slide));
            _tramsformStartedHandler = OnTransformStarted;
            _tramsformCompletedHandler = OnTransformCompleted;
            _boundsChangedHandler = OnBoundsChanged;
        }

        public Slide Owner { get; }

        public override UIElement Child
        {
            get => base.Child;
            set
            {
                UIElement oldChild = base.Child;
                base.Child = value;
                OnChildChanged(oldChild, base.Child);
            }
        }

        private void OnChildChanged(UIElement oldChild, UIElement newChild)
        {
            // Removing before adding means swapping one child for another leaves each handler
            // registered once on Owner.
            if (oldChild != null)
            {
                Owner.RemoveHandler(Transformer.TransformStartedEvent, _tramsformStartedHandler);
                Owner.RemoveHandler(Transformer.TransformCompletedEvent, _tramsformCompletedHandler);
                Owner.RemoveHandler(Element.BoundsChanged2Event, _boundsChangedHandler);
            }
            if (newChild != null)
            {
                Owner.AddHandler(Transformer.TransformStartedEvent, _tramsformStartedHandler);
                Owner.AddHandler(Transformer.TransformCompletedEvent, _tramsformCompletedHandler);
                Owner.AddHandler(Element.BoundsChanged2Event, _boundsChangedHandler);
            }
        }

        private void OnTransformStarted(object sender, TransformRoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void OnTransformCompleted(object sender, TransformRoutedEventArgs e)
        {
            Visibility = Visibility.Visible;
            InvalidateMeasure();
        }

        private void OnBoundsChanged(object sender, ValueChangedRoutedEventArgs<Rect> e)
        {
            // During a transform the host is collapsed and OnTransformCompleted remeasures at the
            // end, so layout work is put off until then.
            if (!Transformer.GetTransformer(Owner).IsTransforming)
            {
                InvalidateMeasure();
            }
        }


        protected override Size MeasureOverride(Size constraint)
        {
            var content = Child;
            if (content == default)
                return default;
            // Unbounded space lets the child report its natural size, which becomes the host's
            // desired size.
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return content.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var content = Child;
            if (content == default)
                return arrangeSize;
            // The child's rectangle comes from the selection bounds, not from arrangeSize; a
            // remeasure leads to this arrange, which is how bounds changes reach the child.
            content.Arrange(Owner.GetSelectedElements().GetOutlineExternalBounds(true));
            return arrangeSize;
        }
    }
}
