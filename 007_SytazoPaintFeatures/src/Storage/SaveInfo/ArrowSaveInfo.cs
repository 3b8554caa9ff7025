using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 箭头
    /// </summary>
    [SaveInfoContract("Arrow")]
    public class ArrowSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 箭头类型
        /// </summary>
        [SaveInfoMember("Type", Description = "箭头类型")]
        public ArrowType Type { get; set; }

        /// <summary>
        /// 箭头类型
        /// </summary>
        [SaveInfoMember("ArrowType", Description = "箭头类型")]
        public string ArrowType { get; set; }

        /// <summary>
        /// 线端宽度
        /// </summary>
        [SaveInfoMember("Width", Description = "线端宽度")]
        public LineEndWidth Width { get; set; }

        /// <summary>
        /// 线端长度
        /// </summary>
        [SaveInfoMember("Length", Description = "线端长度")]
        public LineEndLength Length { get; set; }
    }
}
