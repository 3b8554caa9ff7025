// Stand-in for Sytazo.Paint.Framework.Operations.SelectionForBoardModeOperationBase (the maker's
// whiteboard framework): a tap selects the element under it, a drag the elements inside its rect.
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    public abstract class SelectionForBoardModeOperationBase
    {
        public Slide CurrentSlide { get; set; } = null!;

        public event System.EventHandler<SelectEventArgs>? DragStartedEvent;

        public event System.EventHandler<SelectEventArgs>? DragDeltaEvent;

        public event System.EventHandler<SelectEventArgs>? DragCompletedEvent;

        public event System.EventHandler<SelectEventArgs>? DragCancelEvent;

        protected abstract void ClearSelection();

        protected abstract void TapSelect(Element element);

        protected abstract void DragSelect(ICollection<Element> elements);

        /// <summary>
        /// A tap at a point of the slide.
        /// </summary>
        protected virtual void Tapped(System.Windows.Point position, Sytazo.Windows.Input.DeviceType deviceType)
        {
            Tap(ElementHitTester.HitElement(CurrentSlide, position, 0, ElementHitTestLevel.Current));
        }

        /// <summary>
        /// A drag that enclosed an area of the slide.
        /// </summary>
        protected virtual void DragSelected(System.Windows.Media.Geometry containedGeometry) => DragSelected(containedGeometry.Bounds);

        protected virtual void DragSelected(System.Windows.Rect containedBounds)
        {
            var elements = new List<Element>();
            foreach (var element in CurrentSlide.Elements)
            {
                if (containedBounds.Contains(element.Bounds))
                {
                    elements.Add(element);
                }
            }

            Drag(elements);
        }

        public void Tap(Element? element)
        {
            ClearSelection();
            if (element != null)
            {
                TapSelect(element);
            }
        }

        public void Drag(ICollection<Element> elements)
        {
            var args = new SelectEventArgs(new List<Element>(elements));
            DragStartedEvent?.Invoke(this, args);
            ClearSelection();
            DragSelect(elements);
            DragDeltaEvent?.Invoke(this, args);
            DragCompletedEvent?.Invoke(this, args);
        }
    }
}
