/*
 * Resizes a text element's bounds to its editor's laid-out document size plus the element's
 * margins. AdaptContent also offsets the new box within the element's current width and height
 * according to vertical alignment and to horizontal alignment shared by every paragraph.
 * AdaptContentWithOriginalLocation keeps the top-left at Location. Both keep the current width
 * when paragraph alignments are mixed.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.TextEditorPlus.Document;

namespace Sytazo.Paint.Features.Elements.Texts
{
    public static class TextTransformHelper
    {
        public static void AdaptContent(TextElement text)
        {
            var rectSize = text.TextEditor.DocumentSize;
            // A near-zero document size leaves the editor and bounds untouched.
            if (rectSize.Width < 0.00001 || rectSize.Height < 0.00001)
            {
                return;
            }

            text.TextEditor.Width = rectSize.Width;
            text.TextEditor.Height = rectSize.Height;

            // E.g. a 100×20 document with margins of 5 on each side gives a 110×30 area.
            var textAreaSize = new Size(rectSize.Width + text.MarginThickness.Left + text.MarginThickness.Right, rectSize.Height + text.MarginThickness.Top + text.MarginThickness.Bottom);
            var offsetY = 0.0;
            var offsetX = 0.0;
            // With Height 50 and an area height of 30, Center gives an offset of 10 and Bottom 20;
            // Top and Stretch give 0.
            switch (text.TextEditor.TextVerticalAlignment)
            {
                case VerticalAlignment.Center:
                    offsetY = (text.Height - textAreaSize.Height) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    offsetY = text.Height - textAreaSize.Height;
                    break;
                case VerticalAlignment.Top:
                    break;
                case VerticalAlignment.Stretch:
                    break;
            }

            // Horizontal offsets apply only when every paragraph has the alignment; mixed
            // alignments fall through to the width check.
            if (text.TextEditor.ParagraphPropertiesAll(p => p.TextAlignment == TextAlignment.Center))
            {
                offsetX = (text.Width - textAreaSize.Width) / 2;
            }
            else if (text.TextEditor.ParagraphPropertiesAll(p => p.TextAlignment == TextAlignment.Right))
            {
                offsetX = text.Width - textAreaSize.Width;
            }
            else
            {
                if (IsNeedSameWidth(text))
                {
                    textAreaSize.Width = text.Width;
                }
            }

            // Offsets are added to Location, so the content is placed within the element's current
            // box according to its alignment.
            text.Bounds = new Rect(new Point(text.Location.X + offsetX, text.Location.Y + offsetY), new Size(textAreaSize.Width, textAreaSize.Height));
        }

        /// <summary>
        /// Same sizing as AdaptContent with no alignment offsets, so only the size changes and the
        /// top-left stays at Location.
        /// </summary>
        public static void AdaptContentWithOriginalLocation(TextElement text)
        {
            var rectSize = text.TextEditor.DocumentSize;
            if (rectSize.Width < 0.00001 || rectSize.Height < 0.00001)
            {
                return;
            }

            text.TextEditor.Width = rectSize.Width;
            text.TextEditor.Height = rectSize.Height;

            var textAreaSize = new Size(rectSize.Width + text.MarginThickness.Left + text.MarginThickness.Right, rectSize.Height + text.MarginThickness.Top + text.MarginThickness.Bottom);

            if (IsNeedSameWidth(text))
            {
                textAreaSize.Width = text.Width;
            }

            text.Bounds = new Rect(new Point(text.Location.X, text.Location.Y), new Size(textAreaSize.Width, textAreaSize.Height));
        }

        /// <summary>
        /// True when centered paragraphs sit beside other alignments, or right-aligned ones beside
        /// others; callers then keep the element's current Width instead of the content width.
        /// </summary>
        private static bool IsNeedSameWidth(TextElement text)
        {
            if (text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment == TextAlignment.Center) &&
                text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment != TextAlignment.Center))
            {
                return true;
            }

            if (text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment == TextAlignment.Right) &&
                text.TextEditor.ParagraphPropertiesAny(p => p.TextAlignment != TextAlignment.Right))
            {
                return true;
            }

            return false;
        }
    }
}
