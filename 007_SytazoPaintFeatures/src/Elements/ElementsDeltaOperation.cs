/*
 * Records how one or more elements on a slide changed, so that the change can be undone and
 * redone. Each ElementDelta pairs an element with its Before and After save info. Redo writes
 * After into every element and undo writes Before, and then each one notifies the slide once for
 * the whole batch and refreshes its selection boxes.
 */
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements
{
    public class ElementsDeltaOperation : ElementOperationBase
    {
        // 元素新旧信息集合
        private readonly IReadOnlyCollection<ElementDelta> _deltas;

        /// <summary>
        /// Copies the sequence with ToList, so a lazy query runs only once and later edits to the
        /// caller's collection don't reach the operation. Only the slide's Id is kept, and the
        /// slide is fetched through GetSlide on each redo or undo.
        /// </summary>
        public ElementsDeltaOperation(Slide slide, IEnumerable<ElementDelta> deltas)
            : base(slide.Id)
        {
            _deltas = deltas.ToList();
        }

        /// <summary>
        /// Stores the collection as given, without copying it.
        /// </summary>
        public ElementsDeltaOperation(Slide slide, IReadOnlyCollection<ElementDelta> deltas)
            : base(slide.Id)
        {
            _deltas = deltas;
        }

        public ElementsDeltaOperation(Slide slide, Element element, ElementSaveInfo oldData, ElementSaveInfo newData)
            : this(slide, new ElementDelta(element, oldData, newData))
        {

        }

        /// <summary>
        /// A one-item array binds to the IReadOnlyCollection overload rather than the IEnumerable
        /// one, so no extra copy is made.
        /// </summary>
        public ElementsDeltaOperation(Slide slide, ElementDelta delta)
            : this(slide, new[] { delta })
        {

        }

        protected override void OnRedo()
        {
            var slide = GetSlide();

            foreach (var delta in _deltas)
            {
                delta.Element.SetElementSaveInfo(delta.After);
            }

            // Raised once, after every element has taken its new save info, so listeners see the
            // finished state of the whole batch in one call.
            slide.RaiseElementChangedEventFinally(_deltas.Select(x => x.Element));

            slide.RefreshSelectionBoxes();
        }

        protected override void OnUndo()
        {
            var slide = GetSlide();

            foreach (var delta in _deltas)
            {
                delta.Element.SetElementSaveInfo(delta.Before);
            }

            slide.RaiseElementChangedEventFinally(_deltas.Select(x => x.Element));

            slide.RefreshSelectionBoxes();
        }
    }
}
