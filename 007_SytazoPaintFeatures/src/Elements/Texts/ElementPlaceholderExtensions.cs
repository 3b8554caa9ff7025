/*
 * Extension methods that read and write an element's placeholder through its
 * ElementPlaceholderExtension. The extension is created on first use and looked up as the first
 * such entry in Extensions. For text elements, SetToPlaceholder goes further: it marks the element
 * with the placeholder's type and text, then sizes, positions and styles its editor from a
 * TextPlaceholderSaveInfo scaled by a ratio.
 */
using Sytazo.Paint.Framework;
using System;
using System.Linq;

namespace Sytazo.Paint.Features.Elements.Texts
{
    /// <summary>
    /// 页面元素扩展，占位符的扩展方法。
    /// </summary>
    public static class ElementPlaceholderExtensions
    {
        /// <summary>
        /// 为指定素设置占位类型。
        /// </summary>
        /// <param name="element">元素对象。</param>
        /// <param name="type">占位类型。</param>
        /// <param name="tips">提示文字。</param>
        public static void SetPlaceholderType(this Element element, PlaceholderType type, string tips)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            var elementPlaceholderType = element.GetExtension<ElementPlaceholderExtension>();
            // An element without the extension gets a new one added; an existing one keeps its
            // identity and only has its Placeholder replaced with a fresh object.
            if (elementPlaceholderType == null)
            {
                elementPlaceholderType = new ElementPlaceholderExtension()
                {
                    Placeholder = new ElementPlaceholderSaveInfo()
                    {
                        Type = type,
                        Tips = tips
                    }
                };
                element.Extensions.Add(elementPlaceholderType);
            }
            else
            {
                elementPlaceholderType.Placeholder = new ElementPlaceholderSaveInfo()
                {
                    Type = type,
                    Tips = tips
                };
            }
        }

        /// <summary>
        /// 获取指定元素的占位类型。
        /// </summary>
        /// <param name="element">元素对象。</param>
        /// <returns>
        /// 返回占位类型。
        /// <see cref="PlaceholderType"/>
        /// </returns>
        public static PlaceholderType GetPlaceholderType(this Element element)
        {
            var data = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();

            // A missing extension and an extension with no Placeholder both read as None.
            return data?.Placeholder == null ? PlaceholderType.None : data.Placeholder.Type;
        }

        /// <summary>
        /// 获取指定元素的占位类型及提示文字。
        /// </summary>
        /// <param name="element">元素对象。</param>
        /// <returns>返回占位符信息。</returns>
        public static ElementPlaceholderSaveInfo GetPlaceholder(this Element element)
        {
            return element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault()?.Placeholder;
        }

        /// <summary>
        /// 判断元素是否含有占位符。
        /// </summary>
        /// <param name="element">元素。</param>
        /// <returns>如果元素含有占位符则返回True否则返回False。</returns>
        public static bool ContainsPlaceholder(this Element element)
        {
            var elementPlaceholder = element.Extensions.OfType<ElementPlaceholderExtension>().FirstOrDefault();
            // A placeholder whose type is None counts as absent, so this can return false even
            // when GetPlaceholder returns an object.
            return (elementPlaceholder?.Placeholder != null) && (elementPlaceholder.Placeholder.Type != PlaceholderType.None);
        }

        /// <summary>
        /// 清除占位符扩展。
        /// </summary>
        /// <param name="element">元素。</param>
        public static void ClearPlaceholder(this Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            for (var index = 0; index < element.Extensions.Count; index++)
            {
                if (element.Extensions[index] is ElementPlaceholderExtension)
                {
                    element.Extensions.RemoveAt(index);
                    // Stepping back after RemoveAt rechecks the index that the next item moved
                    // into; for example, with [P, P, X] both P entries are removed and X remains.
                    index--;
                }
            }
        }

        /// <summary>
        /// 将指定的文本框元素设置为指定的页面占位符。
        /// </summary>
        /// <param name="element">需要设置的文本元素。</param>
        /// <param name="ph">页面占位符的信息实体。</param>
        /// <param name="ratio">缩放比例：可以通过页面宽高进行计算。</param>
        public static void SetToPlaceholder(this Element element, TextPlaceholderSaveInfo ph, double ratio = 1,
            bool isApplyTextStyle = true)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));

            // Elements that are not TextElement are left unchanged without an error.
            if (element is TextElement textElement)
                SetToPlaceholder(textElement, ph, ratio, isApplyTextStyle);
        }

        private static void SetToPlaceholder(TextElement textElement, TextPlaceholderSaveInfo ph, double ratio = 1,
            bool isApplyTextStyle = true)
        {
            if (textElement == null)
            {
                throw new ArgumentNullException(nameof(textElement));
            }

            // The placeholder's own text becomes the tip text for the element.
            textElement.SetPlaceholderType(ph.Type, ph.RichText.Text);
            // Manual sizing stops the editor from resizing to its text and overriding the sizes
            // set below.
            textElement.TextEditor.SizeToContent = System.Windows.SizeToContent.Manual;
            textElement.Width = ph.Width * ratio;
            // The editor fits inside the element's margins: with ph.Width 400, ratio 0.5 and
            // margins of 10 on each side, the element is 200 wide and the editor 180.
            textElement.TextEditor.Width = textElement.Width - textElement.MarginThickness.Left - textElement.MarginThickness.Right;
            textElement.Height = ph.Height * ratio;
            textElement.TextEditor.Height = textElement.Height - textElement.MarginThickness.Top - textElement.MarginThickness.Bottom;
            // Position uses the same ratio as size, so both scale together.
            textElement.Location = new System.Windows.Point(ph.X * ratio, ph.Y * ratio);
            // Font size and horizontal alignment come from the first run of the first paragraph
            // only, so the rich text must have at least one paragraph with at least one run, or
            // the indexing throws.
            var run = ph.RichText.Paragraphs[0].TextRuns[0];

            // Font size scales with the ratio as well; for example, 24 at ratio 0.5 becomes 12.
            textElement.TextEditor.FontSize = run.FontSize * ratio;
            textElement.TextEditor.TextHorizontalAlignment = ph.RichText.Paragraphs[0].TextAlignment;

            textElement.TextEditor.TextVerticalAlignment = ph.RichText.VerticalTextAlignment;

            // With isApplyTextStyle off, the element keeps its current font name, while size,
            // alignment and layout are still applied.
            if (isApplyTextStyle)
                textElement.TextEditor.FontName = run.FontFamily.ToFontName();
        }
    }
}
