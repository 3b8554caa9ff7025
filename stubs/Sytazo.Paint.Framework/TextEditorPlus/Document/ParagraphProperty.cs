// Stand-in for Sytazo.Windows.TextEditorPlus.Document.ParagraphProperty (the maker's rich text editor).
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class ParagraphProperty
    {
        public TextAlignment TextAlignment { get; set; }

        public double LineSpacing { get; set; } = 1;
    }
}
