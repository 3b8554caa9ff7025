/*
 * Records one move of a shape's control point as an undoable step, keeping the node index and the
 * point before and after the move. Redo and undo run the same sequence and differ only in which
 * stored point they apply: redraw the node, recompute bounds, reapply any active effect, then
 * refresh the selection box if the element counts as selected.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    using System.Windows;
    using Sytazo.Paint.Framework;
    using Sytazo.Paint.Framework.Operations;

    internal class EditNodeOperation : ElementOperation
    {
        private readonly int _index;
        private readonly Point _prePoint;
        private readonly Point _curPoint;
        private readonly ShapeElement _element;

        protected override void OnRedo()
        {
            // Redo applies _curPoint, the node's position after the edit.
            _element.DrawPreviewShape(_index, _curPoint);
            _element.RefreshBoundsWhenCotrolPointSetted();
            if (_element.ElementEffect.HaveEffect)
            {
                _element.ElementEffect.SetEffect();
            }

            if (IsSelected(_element))
            {
                RefreshSelectionBox();
            }
        }

        protected override void OnUndo()
        {
            // Undo puts the node back at _prePoint, its position before the edit.
            _element.DrawPreviewShape(_index, _prePoint);
            _element.RefreshBoundsWhenCotrolPointSetted();
            if (_element.ElementEffect.HaveEffect)
            {
                _element.ElementEffect.SetEffect();
            }

            if (IsSelected(_element))
            {
                RefreshSelectionBox();
            }
        }

        public EditNodeOperation(ShapeElement shapeElement, int index, Point prePoint, Point curPoint)
            : base(shapeElement)
        {
            _element = shapeElement;
            _index = index;
            _prePoint = prePoint;
            _curPoint = curPoint;
        }

        private void RefreshSelectionBox()
        {
            var slide = base.GetSlide();
            //判断是否为组内成员，组内成员不能全局刷新选框，不然会导致选框和组标志位数不对称
            if (_element.IsGroupInnerElement())
            {
                //只局部刷新选框
                _element.SetIsGroupInnerSelected(false);
                // Switching the group-inner flag off and on again forces only this element's box
                // inside the group to redraw.
                _element.SetIsGroupInnerSelected(true);
                return;
            }
            slide.Reselect(_element);//调用整体选框刷新
        }

        private bool IsSelected(Element element)
        {
            //如果元素选中或者位于组内被选中，被视作选中
            return element.GetIsSelected() || element.IsGroupInnerSelected();
        }
    }
}
