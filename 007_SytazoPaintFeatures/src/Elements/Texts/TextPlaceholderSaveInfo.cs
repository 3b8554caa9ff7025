/*
 * Save record for a text placeholder: the base placeholder data plus its rich text, stored under
 * the "RichText" member name.
 */
using Sytazo.Storage;
using Sytazo.Windows.TextEditorPlus.Storage;

namespace Sytazo.Paint.Features.Elements.Texts
{
    [SaveInfoContract("TextPlaceholder", Description = "文本占位符")]
    public class TextPlaceholderSaveInfo : PlaceholderSaveInfo
    {
        [SaveInfoMember("RichText")]
        public RichTextSaveInfo RichText { get; set; }
    }
}
