// Stand-in for Sytazo.Windows.TextEditorPlus.Storage.ParagraphSaveInfo (the maker's rich text editor).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    public class ParagraphSaveInfo : Sytazo.Storage.SaveInfo
    {
        public TextAlignment TextAlignment { get; set; }

        public double LineSpacing { get; set; } = 1;

        public List<RunSaveInfo> TextRuns { get; set; } = new List<RunSaveInfo>();
    }
}
