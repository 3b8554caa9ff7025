/*
 * Serializable description of a page placeholder, holding its type plus position and size. It is
 * saved under the contract name Placeholder, with member names that match the properties.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Elements.Texts
{
    [SaveInfoContract("Placeholder", Description = "页面占位符")]
    public class PlaceholderSaveInfo : SaveInfo
    {
        /// <summary>
        /// The kind of placeholder, saved as the member Type.
        /// </summary>
        [SaveInfoMember("Type")]
        public PlaceholderType Type { get; set; }

        /// <summary>
        /// 占位符的X位置。
        /// </summary>
        [SaveInfoMember("X")]
        public double X { get; set; }

        /// <summary>
        /// 占位符的Y位置。
        /// </summary>
        [SaveInfoMember("Y")]
        public double Y { get; set; }

        /// <summary>
        /// 占位符的宽度。
        /// </summary>
        [SaveInfoMember("Width")]
        public double Width { get; set; }

        /// <summary>
        /// 占位符的高度。
        /// </summary>
        [SaveInfoMember("Height")]
        public double Height { get; set; }
    }
}
