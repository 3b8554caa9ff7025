// Stand-in for Sytazo.Paint.Framework.TextSaveInfo (the maker's whiteboard framework).
using System.Windows.Media;
using Sytazo.Paint.Framework.Controls.Texts;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Stored form of a text element.
    /// </summary>
    public class TextSaveInfo : ElementSaveInfo
    {
        public RichTextSaveInfo? RichText { get; set; }

        public Sytazo.Storage.Standard.Brush? Fill { get; set; }

        public Sytazo.Storage.Standard.Brush? BorderBrush { get; set; }

        public double BorderThickness { get; set; }

        public BorderType BorderType { get; set; }
    }
}
