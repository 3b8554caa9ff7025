/*
 * Selection operation that deletes what the user taps or drags over, after an optional filter, and
 * records each deletion as one undoable removal.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks
{
    /// <inheritdoc />
    public sealed class SelectionEraseModeOperation : SelectionForBoardModeOperationBase
    {
        /// <summary>
        /// 橡皮擦过滤
        /// </summary>
        [CanBeNull]
        public System.Predicate<Element>? ErasingFilter { get; set; }

        protected override void ClearSelection()
        {
        }

        protected override void TapSelect(Element element)
        {
            if (!CanErase(element))
            {
                return;
            }

            var operation = new RemoveElementsOperation(CurrentSlide, element);
            CurrentSlide.GetUndoRedoProvider().Insert(operation);
            CurrentSlide.Remove(element);
        }

        protected override void DragSelect(ICollection<Element> elements)
        {
            // Elements the filter rejects are dropped; if none remain, no undo step is recorded.
            elements = elements.Where(CanErase).ToArray();
            if (!elements.Any())
            {
                return;
            }

            var operation = new RemoveElementsOperation(CurrentSlide, elements);
            CurrentSlide.GetUndoRedoProvider().Insert(operation);
            CurrentSlide.Remove(elements);
        }

        private bool CanErase(Element element)
        {
            // When no filter is set, every element can be erased.
            return ErasingFilter?.Invoke(element) ?? true;
        }
    }
}
