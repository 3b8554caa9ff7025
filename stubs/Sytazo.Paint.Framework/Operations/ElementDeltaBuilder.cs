// Stand-in for Sytazo.Paint.Framework.Operations.ElementDeltaBuilder (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Records the save-infos of elements at start, then builds the deltas to their current state.
    /// </summary>
    public class ElementDeltaBuilder
    {
        private readonly Dictionary<Element, ElementSaveInfo?> _before;

        public ElementDeltaBuilder(IEnumerable<Element> elements)
        {
            Elements = elements.ToList();
            _before = Elements.Distinct().ToDictionary(x => x, x => x.GetElementSaveInfo());
        }

        public IList<Element> Elements { get; }

        public ElementDelta[] ToElementDeltaArray() =>
            Elements.Distinct().Select(x => new ElementDelta(x, _before[x], x.GetElementSaveInfo())).ToArray();
    }
}
