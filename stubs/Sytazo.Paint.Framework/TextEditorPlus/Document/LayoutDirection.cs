// Stand-in for Sytazo.Windows.TextEditorPlus.Document.LayoutDirection (the maker's rich text editor).

namespace Sytazo.Windows.TextEditorPlus.Document
{
    public enum LayoutDirection
    {
        Normal,
        UpsideDown,
        Rotate90,
    }
}
