// Stand-in for Sytazo.Windows.TextEditorPlus.Document.Features (the maker's rich text editor).
using System;

namespace Sytazo.Windows.TextEditorPlus.Document
{
    /// <summary>
    /// Interaction features of the text editor.
    /// </summary>
    [Flags]
    public enum Features
    {
        None = 0,
        EditText = 1,
        DragText = 2,
        HyperlinkMouseHot = 4,
        ContextMenuOpenHyperlink = 8,
        EditFeature = EditText,
    }
}
