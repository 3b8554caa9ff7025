using System.Windows.Media;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 填充信息
    /// </summary>
    [SaveInfoContract("ShapePaint", Description = "填充信息")]
    public class ShapePaintSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 填充的内容
        /// </summary>
        [SaveInfoMember("Geometry", Description = "填充的内容")]
        public string Geometry { get; set; }

        /// <summary>
        /// 填充的Transform
        /// </summary>
        [SaveInfoMember("Transform", Description = "填充的Transform")]
        public Sytazo.Storage.Standard.Matrix Transform { get; set; }

        /// <summary>
        /// 填充颜色
        /// </summary>
        [SaveInfoMember("Fill", Description = "填充颜色")]
        public Sytazo.Storage.Standard.Brush Fill { get; set; }

    }
}
