// Stand-in for Sytazo.Paint.Framework.Operations.ElementDelta (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Operations
{
    /// <summary>
    /// Save-info of one element before and after a change.
    /// </summary>
    public class ElementDelta
    {
        public ElementDelta(Element element, ElementSaveInfo? before, ElementSaveInfo? after)
        {
            Element = element;
            Before = before;
            After = after;
        }

        public Element Element { get; }

        public ElementSaveInfo? Before { get; }

        public ElementSaveInfo? After { get; }
    }
}
