// Stand-in for Sytazo.Paint.Framework.Operations.TransformElementsOperation (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Undo step of a transform of elements.
    /// </summary>
    public class TransformElementsOperation : ElementOperationBase
    {
        private readonly IList<ElementDelta> _deltas;

        public TransformElementsOperation(Slide slide, IList<ElementDelta> deltas) : base(slide.Id) => _deltas = deltas;

        protected override void OnUndo()
        {
            foreach (var delta in _deltas)
            {
                if (delta.Before != null)
                {
                    delta.Element.SetElementSaveInfo(delta.Before);
                }
            }
        }

        protected override void OnRedo()
        {
            foreach (var delta in _deltas)
            {
                if (delta.After != null)
                {
                    delta.Element.SetElementSaveInfo(delta.After);
                }
            }
        }

        /// <summary>
        /// Records the elements of a transform as it starts, and the operation when it ends.
        /// </summary>
        public class Builder
        {
            private readonly Slide _slide;
            private readonly List<Element> _elements = new List<Element>();
            private readonly Dictionary<Element, ElementSaveInfo?> _before = new Dictionary<Element, ElementSaveInfo?>();

            public Builder(Slide slide) => _slide = slide;

            public bool AnyElementsChanged => _elements.Any(x => !Equals(_before[x], x.GetElementSaveInfo()));

            /// <summary>
            /// Stops recording the elements (a handler records their undo step itself).
            /// </summary>
            public void IgnoreRecordingSource(IEnumerable<Element> elements)
            {
                foreach (var element in elements)
                {
                    _elements.Remove(element);
                    _before.Remove(element);
                }
            }

            /// <summary>
            /// Puts the recorded elements back to their state at start.
            /// </summary>
            public void CancelAndRestore()
            {
                foreach (var element in _elements)
                {
                    if (_before[element] is ElementSaveInfo saveInfo)
                    {
                        element.SetElementSaveInfo(saveInfo);
                    }
                }
            }

            /// <summary>
            /// Starts recording the given elements only.
            /// </summary>
            public void RecordSource(IEnumerable<Element> elements)
            {
                _elements.Clear();
                _before.Clear();
                AppendRecordingSource(elements);
            }

            public void AppendRecordingSource(IEnumerable<Element> elements)
            {
                foreach (var element in elements)
                {
                    if (!_before.ContainsKey(element))
                    {
                        _elements.Add(element);
                        _before.Add(element, element.GetElementSaveInfo());
                    }
                }
            }

            public TransformElementsOperation RecordTarget() =>
                new TransformElementsOperation(_slide, _elements.Select(x => new ElementDelta(x, _before[x], x.GetElementSaveInfo())).ToList());
        }
    }
}
