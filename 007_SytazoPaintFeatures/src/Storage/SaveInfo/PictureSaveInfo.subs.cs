using System.Collections.Generic;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Elements.Images;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Path = System.IO.Path;
using Standard = Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{

    /// <summary>
    /// PictureCropping存储信息
    /// </summary>
    [SaveInfoContract("PictureCroppingWithShape", Description = "通过形状裁剪图片对应的存储信息")]
    [SaveInfoExtension("PictureCroppingWithShape", typeof(PictureStyleSaveInfo), Description = "通过形状裁剪图片对应的存储信息")]
    public class PictureCroppingWithShapeSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 形状 Geometry
        /// </summary>
        [SaveInfoMember("Geometry", Description = "形状Geometry", IsRuntime = false)]
        public Geometry Geometry { get; set; }

        /// <summary>
        /// 形状的多绘制路径
        /// </summary>
        [SaveInfoMember(nameof(ShapePaths), Description = "形状的多绘制路径", IsRuntime = false)]
        public IList<ShapePathSaveInfo> ShapePaths { get; set; }

        /// <summary>
        /// 图片轮廓颜色
        /// </summary>
        [SaveInfoMember("Foreground", Description = "轮廓颜色", IsRuntime = false)]
        public Standard.Brush Foreground { get; set; }

        /// <summary>
        /// 图片轮廓粗细
        /// </summary>
        [SaveInfoMember("Thickness", DefaultValue = 2, Description = "轮廓粗细", IsRuntime = false)]
        public double Thickness { get; set; }

        /// <summary>
        /// 图片轮廓类型
        /// </summary>
        [SaveInfoMember("LineType", Description = "线条类型", IsRuntime = false)]
        public LineType LineType { get; set; }

    }
}
