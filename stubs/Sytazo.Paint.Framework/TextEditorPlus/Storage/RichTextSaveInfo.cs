// Stand-in for Sytazo.Windows.TextEditorPlus.Storage.RichTextSaveInfo (the maker's rich text editor).
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Windows.TextEditorPlus.Storage
{
    /// <summary>
    /// Stored rich text: paragraphs of runs.
    /// </summary>
    public class RichTextSaveInfo : Sytazo.Storage.SaveInfo
    {
        public string Text { get; set; } = string.Empty;

        public List<ParagraphSaveInfo> Paragraphs { get; set; } = new List<ParagraphSaveInfo>();

        public VerticalAlignment VerticalTextAlignment { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public Sytazo.Paint.Framework.Controls.Texts.ArrangingType ArrangingType { get; set; }
    }
}
