// Stand-in for Sytazo.Paint.Framework.InitializedLevelProperties (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Where a new element goes in the z order.
    /// </summary>
    public class InitializedLevelProperties
    {
        private InitializedLevelProperties(Element? before) => Before = before;

        /// <summary>
        /// Placed relative to the given element as the action says.
        /// </summary>
        public InitializedLevelProperties(Element element, InsertAction insertAction)
            : this(insertAction == InsertAction.Insert ? element : null)
        {
            InsertAction = insertAction;
        }

        public InsertAction InsertAction { get; } = InsertAction.Insert;

        public Element? Before { get; }

        public static InitializedLevelProperties AddBefore(Element element) => new InitializedLevelProperties(element);
    }
}
