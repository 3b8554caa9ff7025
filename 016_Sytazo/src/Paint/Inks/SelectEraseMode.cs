/*
 * Eraser mode built from two selection operations. The first removes selected elements, limited to
 * Ink by default, and reports drag progress through PointEraseEventHelper. The second removes
 * nothing and raises selection-erase events that describe the tap point, drag path or drag
 * rectangle.
 */
#nullable enable
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 画布上的选择组件
    /// </summary>
    public class SelectEraseMode : CompositeMode, IEraserMode
    {
        readonly SelectionEraseModeOperation _erasingMode;

        public SelectEraseMode()
        {
            _erasingMode = new SelectionEraseModeOperation
            {
                ErasingFilter = OnlyInkCanBeErased
            };
            _erasingMode.DragCancelEvent += PointEraseEventHelper.OnPointEraseCanceled;
            _erasingMode.DragStartedEvent += PointEraseEventHelper.OnPointEraseStarted;
            _erasingMode.DragDeltaEvent += PointEraseEventHelper.OnPointErasing;
            _erasingMode.DragCompletedEvent += PointEraseEventHelper.OnPointEraseCompleted;
            ModeOperations.Add(_erasingMode);
            ModeOperations.Add(new SelectionEraseModeEventOperation());
        }

        /// <summary>
        /// Reads and writes the inner operation's filter; setting it to null lets every element be
        /// erased.
        /// </summary>
        public System.Predicate<Element>? ErasingFilter { get => _erasingMode.ErasingFilter; set => _erasingMode.ErasingFilter = value; }

        private static bool OnlyInkCanBeErased(Element element)
        {
            return element is Ink;
        }
    }

    /// <summary>
    /// 画布上的选择组件
    /// </summary>
    internal sealed class SelectionEraseModeEventOperation : Framework.SelectionForBoardModeOperationBase
    {

        /// <summary>
        /// Base handling runs first, then the event carries the slide, the tap position and the
        /// device type.
        /// </summary>
        protected override void Tapped(System.Windows.Point position, Sytazo.Windows.Input.DeviceType deviceType)
        {
            base.Tapped(position, deviceType);
            EraseEventHelper.OnSelectionEraseInvoked(this, new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Point) { AttachedSlide = this.CurrentSlide, TappedPosition = position, DeviceType = deviceType });
        }

        /// <summary>
        /// Raised as the Path type, carrying the geometry that encloses the drag.
        /// </summary>
        protected override void DragSelected(System.Windows.Media.Geometry containedGeometry)
        {
            base.DragSelected(containedGeometry);
            EraseEventHelper.OnSelectionEraseInvoked(this, new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Path) { AttachedSlide = this.CurrentSlide, ContainedGeometry = containedGeometry });
        }

        /// <summary>
        /// Raised as the Rect type, carrying the bounds of the drag.
        /// </summary>
        protected override void DragSelected(System.Windows.Rect containedBounds)
        {
            base.DragSelected(containedBounds);
            EraseEventHelper.OnSelectionEraseInvoked(this, new SelectionEraseEventArgs(SelectionEraseEventArgs.SelectionEraseType.Rect) { AttachedSlide = this.CurrentSlide, ContainedBounds = containedBounds });
        }

        /// <summary>
        /// The selection hooks are empty, so this operation never removes elements; that is left to
        /// SelectionEraseModeOperation.
        /// </summary>
        protected override void ClearSelection()
        {
        }

        protected override void TapSelect(Element element)
        {
        }

        protected override void DragSelect(System.Collections.Generic.ICollection<Element> elements)
        {
        }
    }
}
