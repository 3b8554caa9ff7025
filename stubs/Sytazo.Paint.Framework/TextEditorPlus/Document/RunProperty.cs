// Stand-in for Sytazo.Windows.TextEditorPlus.Document.RunProperty (the maker's rich text editor).
using System.Windows.Media;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public class RunProperty
    {
        public double FontSize { get; set; } = 16;

        public Brush Foreground { get; set; } = Brushes.Black;
    }
}
