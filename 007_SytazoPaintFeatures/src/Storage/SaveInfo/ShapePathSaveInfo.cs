using System.Windows;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 形状的绘制路径信息
    /// </summary>
    [SaveInfoContract("ShapePath", Description = "形状的绘制路径信息")]
    public class ShapePathSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 形状的绘制路径
        /// </summary>
        [SaveInfoMember("Path", IsRequired = true, Description = "形状的绘制路径")]
        public string Path { get; set; }

        /// <summary>
        /// 填充模式
        /// </summary>
        [SaveInfoMember("FillMode", Description = "填充模式")]
        public Elements.Shapes.FillMode FillMode { get; set; }

        /// <summary>
        /// 是否存在填充
        /// </summary>
        [SaveInfoMember("IsFilled", Description = "是否存在填充")]
        public bool IsFilled { get; set; }

        /// <summary>
        /// 是否存在轮廓
        /// </summary>
        [SaveInfoMember("IsStroke", Description = "是否存在轮廓")]
        public bool IsStroke { get; set; }

        /// <summary>
        /// 指定在此路径上使用 3D 拉伸。
        /// </summary>
        [SaveInfoMember("IsExtrusionOk", IsRuntime = true, Description = "指定在此路径使用 3D 拉伸")]
        public bool IsExtrusionOk { get; set; }

        /// <summary>
        /// 指定框架的宽度或在路径坐标系统中应在使用的最大的 x 坐标
        /// </summary>
        [SaveInfoMember("Width", IsRuntime = false, Description = "指定框架的宽度或在路径坐标系统中应在使用的最大的 x 坐标")]
        public double? Width { get; set; }

        /// <summary>
        /// 指定框架的高度或在路径坐标系统中应在使用的最大的 y 坐标
        /// </summary>
        [SaveInfoMember("Height", IsRuntime = false, Description = "指定框架的高度或在路径坐标系统中应在使用的最大的 y 坐标")]
        public double? Height { get; set; }

    }
}
