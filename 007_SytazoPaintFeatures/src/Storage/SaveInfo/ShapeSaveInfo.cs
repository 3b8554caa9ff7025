using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 形状
    /// </summary>
    [SaveInfoContract("Shape", Description = "形状")]
    public class ShapeSaveInfo : ElementSaveInfo
    {
        /// <summary>
        /// 形状Geometry
        /// </summary>
        [SaveInfoMember("Geometry", IsRequired = true, Description = "形状Geometry")]
        public Sytazo.Storage.Standard.Geometry Geometry { get; set; }

        /// <summary>
        /// 形状的绘制路径
        /// </summary>
        [SaveInfoMember("Path", IsRequired = false, Description = "形状的绘制路径")]
        public string Path { get; set; }

        /// <summary>
        /// 形状的多绘制路径
        /// </summary>
        [SaveInfoMember("ShapePaths", IsRequired = false, Description = "形状的多绘制路径")]
        public IList<ShapePathSaveInfo> ShapePaths { get; set; }

        /// <summary>
        /// 背景
        /// </summary>
        [SaveInfoMember("Background", Description = "背景")]
        public Sytazo.Storage.Standard.Brush Background { get; set; }

        /// <summary>
        /// 轮廓
        /// </summary>
        [SaveInfoMember("Foreground", Description = "轮廓")]
        public Sytazo.Storage.Standard.Brush Foreground { get; set; }

        /// <summary>
        /// 轮廓粗细
        /// </summary>
        [SaveInfoMember("Thickness", Description = "轮廓粗细", DefaultValue = 2d)]
        public double Thickness { get; set; }

        /// <summary>
        /// 线条类型
        /// </summary>
        [SaveInfoMember("LineType", Description = "线条类型")]
        public LineType LineType { get; set; }

        /// <summary>
        /// 透明度
        /// </summary>
        [SaveInfoMember("Opacity", Description = "透明度", DefaultValue = 1d)]
        public double ShapeOpacity { get; set; }

        /// <summary>
        /// 文本信息
        /// </summary>
        [SaveInfoMember("InlineText", Description = "文本信息")]
        public TextSaveInfo TextInfo { get; set; }

        /// <summary>
        /// 线条信息
        /// </summary>
        [SaveInfoMember("Line", Description = "线条信息")]
        public LineSaveInfo LineInfo { get; set; }

        /// <summary>
        /// 特效
        /// </summary>
        [SaveInfoMember("Effects", Description = "特效")]
        [ComplexSaveInfo]
        public IList<EffectSaveInfo> Effects { get; set; }

        /// <summary>
        /// 贝塞尔手柄点
        /// </summary>
        [SaveInfoMember("ControlPoints", Description = "贝塞尔手柄点")]
        public IList<int> ControlPoints { get; set; }

        /// <summary>
        /// 填充
        /// </summary>
        [SaveInfoMember("Paints", IsRuntime = true, Description = "填充")]
        public IList<ShapePaintSaveInfo> Paints { get; set; }

        /// <summary>
        /// 文本宽度
        /// </summary>
        [SaveInfoMember("TextWidth", IsRuntime = false, Description = "文本宽度")]
        public double TextWidth { get; set; }

        /// <summary>
        /// 文本四边边距
        /// </summary>
        [SaveInfoMember("TextMargin", IsRuntime = false, Description = "文本四边边距")]
        public Sytazo.Storage.Standard.Thickness TextMargin { get; set; }

        /// <summary>
        /// 文本容器四边边距
        /// </summary>
        [SaveInfoMember("TextContainerMargin", IsRuntime = false, Description = "文本容器四边边距")]
        public Sytazo.Storage.Standard.Thickness TextContainerMargin { get; set; }

        /// <summary>
        /// 是否自定义文本框位置
        /// </summary>
        [SaveInfoMember("IsTextLocationCustomize", IsRuntime = false, Description = "是否自定义文本框位置")]
        public bool IsTextLocationCustomize { get; set; }

        /// <summary>
        /// 绘制笔的设置
        /// </summary>
        [SaveInfoMember("PenSetting", Description = "绘制笔的设置")]
        public PenSettingSaveInfo PenSetting { get; set; }
    }
}
