// Stand-in for Sytazo.Paint.Framework.Partial.ElementLineAdapter (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework.Partial
{
    /// <summary>
    /// Splits elements of one type into parts (lines) for partial selection.
    /// </summary>
    public abstract class ElementLineAdapter
    {
        public abstract Type ElementType { get; }

        public abstract ElementPartialData GetPartCollection(Element element);
    }
}
