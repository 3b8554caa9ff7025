// Stand-in for Sytazo.Windows.TextEditorPlus.Document.LineProperty (the maker's rich text editor).

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// A line of the document: its length in characters.
    /// </summary>
    public class LineProperty
    {
        public LineProperty(int length) => Length = length;

        public int Length { get; }
    }
}
