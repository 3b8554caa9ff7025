/*
 * Records a change of an element's logical origin point as an undoable operation. Redo applies the
 * new point and undo restores the old one. After each change the element is reselected on its
 * slide, so the selection box picks up the new origin.
 */
using System.Windows;
using Sytazo.Diagnostics;
using Sytazo.Documents;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Windows;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    internal class ChangeOriginOperation : ElementOperation, IOperation
    {
        readonly Point _oldValue;
        readonly Point _newValue;
        readonly Element _element;

        public ChangeOriginOperation(Element element, Point oldValue, Point newValue) : base(element)
        {
            _oldValue = oldValue;
            _newValue = newValue;
            _element = element;
        }

        protected override void OnRedo()
        {
            _element.LogicalOriginPoint = _newValue;

            // note 需要进行重新选择
            Slide slide = _element.VisualAncestor<Slide>();

            slide?.Reselect(_element);
        }

        protected override void OnUndo()
        {
            _element.LogicalOriginPoint = _oldValue;

            Slide slide = GetSlide();
            // Undo reselects only when the element's slide is the slide currently shown on its
            // parent board.
            if (object.Equals(((Board) slide.Parent).CurrentSlide, slide))
            {
                slide.Reselect(_element);
            }
        }
    }
}
