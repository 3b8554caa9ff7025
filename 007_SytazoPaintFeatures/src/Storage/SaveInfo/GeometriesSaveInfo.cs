/*
 * Defines the stored form of 3D geometry elements. A base record holds the expand settings, the
 * folded and expanded viewports, the size, the 3D transform and the edge styling, and it owns
 * lists of surface records and edge records. Cube, cylinder, cone, prism and pyramid records
 * derive from it, and only prism and pyramid add a base side count. Every persisted property
 * carries a SaveInfoMember key, and the vertex visibility list is flagged as runtime. Surface
 * records convert implicitly in both directions with the runtime SurfaceInfo, so callers can
 * assign one type to the other directly.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.TextEditorPlus.Storage;
using CornerRadius = System.Windows.CornerRadius;
using Standard = Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <inheritdoc />
    [SaveInfoContract("Geometry3D", Description = "立体几何")]
    public class Geometry3DSaveInfo : ElementSaveInfo
    {
        /// <summary>
        ///     展开类型，0表示不展开
        /// </summary>
        [SaveInfoMember("ExpandType", Description = "展开类型，0表示不展开")]
        public int ExpandType { get; set; }

        /// <summary>
        ///     展开动画时间
        /// </summary>
        [SaveInfoMember("ExpandDuration", Description = "展开动画时间")]
        public TimeSpan? ExpandDuration { get; set; }

        /// <summary>
        ///     展开状态下的视口
        /// </summary>
        [SaveInfoMember("ExpandedViewport", Description = "展开状态下的视口")]
        public Rect? ExpandedViewport { get; set; }

        /// <summary>
        ///     折叠状态下的视口
        /// </summary>
        [SaveInfoMember("FoldedViewport", Description = "折叠状态下的视口")]
        public Rect? FoldedViewport { get; set; }

        /// <summary>
        ///     三维模型的尺寸
        /// </summary>
        [SaveInfoMember("Size", Description = "三维模型的尺寸")]
        public Size3D Size { get; set; }

        /// <summary>
        ///     三维模型的的变换量（旋转、缩放等）
        /// </summary>
        [SaveInfoMember("Transform3D", Description = "三维模型的的变换量（旋转、缩放等）")]
        public Matrix3D Transform3D { get; set; }

        /// <summary>
        ///     棱线粗细
        /// </summary>
        [SaveInfoMember("EdgeThickness", Description = "棱线粗细")]
        public double EdgeThickness { get; set; }

        /// <summary>
        ///     缺省的棱线画刷
        /// </summary>
        [SaveInfoMember("EdgeBrush", Description = "缺省的棱线画刷")]
        public Standard.Brush EdgeBrush { get; set; }

        /// <summary>
        ///     面集合
        /// </summary>
        [SaveInfoMember("Surfaces", Description = "面集合")]
        public List<SurfaceSaveInfo> Surfaces { get; set; }

        /// <summary>
        ///     棱线集合（包括棱线、轮廓线）
        /// </summary>
        [SaveInfoMember("Edges", Description = "棱线集合（包括棱线、轮廓线）")]
        public List<EdgeSaveInfo> Edges { get; set; }

        /// <summary>
        ///     顶点可见性
        /// </summary>
        [SaveInfoMember("Visibilies", Description = "顶点可见性", IsRuntime = true)]
        public IList<bool> Visibilies { get; set; }
    }

    /// <inheritdoc />
    [SaveInfoContract("Surface", Description = "立体几何表面")]
    public class SurfaceSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        ///     填充画刷
        /// </summary>
        [SaveInfoMember("Fill", Description = "填充画刷")]
        public Standard.Brush ColorFill { get; set; }

        /// <summary>
        ///     素材
        /// </summary>
        [SaveInfoMember("TextFill", Description = "填充文本")]
        public RichTextSaveInfo TextFill { get; set; }

        /// <summary>
        ///     素材
        /// </summary>
        [SaveInfoMember("ImageFill", Description = "填充图片")]
        public Standard.Brush ImageFill { get; set; }

        /// <summary>
        ///     合成纹理
        /// </summary>
        [SaveInfoMember("Texture", Description = "合成的纹理")]
        public Standard.Brush Texture { get; set; }

        /// <summary>
        /// Builds a storage record from a runtime surface by copying the color, text, image and
        /// texture fills one by one. These assignments compile only because conversions exist from
        /// the runtime fill types to the storage brush and rich-text types.
        /// </summary>
        public static implicit operator SurfaceSaveInfo(SurfaceInfo info)
        {
            // A null runtime surface maps to a null record, so a missing surface stays missing
            // instead of failing on member access.
            return info == null
                ? null
                : new SurfaceSaveInfo
                {
                    ColorFill = info.ColorFill,
                    TextFill = info.TextFill,

                    ImageFill = info.ImageFill,
                    Texture = info.Texture
                };
        }

        /// <summary>
        /// Restores a runtime surface from its stored record, which is the reverse of the
        /// conversion above.
        /// </summary>
        public static implicit operator SurfaceInfo(SurfaceSaveInfo saveInfo)
        {
            // A null record maps to null. ImageFill and Texture are first converted from the
            // storage brush to a WPF Brush and then downcast to ImageBrush. The downcast throws
            // InvalidCastException if the converted brush is another kind, such as a solid color
            // brush.
            return saveInfo == null
                ? null
                : new SurfaceInfo
                {
                    ColorFill = saveInfo.ColorFill,
                    TextFill = saveInfo.TextFill,

                    ImageFill = (System.Windows.Media.ImageBrush)(System.Windows.Media.Brush)saveInfo.ImageFill,
                    Texture = (System.Windows.Media.ImageBrush)(System.Windows.Media.Brush)saveInfo.Texture,
                };
        }
    }

    /// <inheritdoc />
    [SaveInfoContract("Edge", Description = "立体图形棱线")]
    public class EdgeSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        ///     组别，如：圆柱体底圆棱线由很多片段组成，所有的片段为同一组
        /// </summary>
        [SaveInfoMember("GroupId", Description = "组别，如：圆柱体底圆棱线由很多片段组成，所有的片段为同一组")]
        public int GroupId { get; set; }

        /// <summary>
        ///     画刷
        /// </summary>
        [SaveInfoMember("Stroke", Description = "画刷")]
        public Standard.Brush Stroke { get; set; }
    }


    /// <inheritdoc cref="Geometry3DSaveInfo" />
    [SaveInfoContract("Cube", Description = "立方体")]
    public class CubeSaveInfo : Geometry3DSaveInfo
    {
    }

    /// <inheritdoc cref="Geometry3DSaveInfo" />
    [SaveInfoContract("Cylinder", Description = "圆柱体")]
    public class CylinderSaveInfo : Geometry3DSaveInfo
    {
    }

    /// <inheritdoc cref="Geometry3DSaveInfo" />
    [SaveInfoContract("Cone", Description = "圆锥体")]
    public class ConeSaveInfo : Geometry3DSaveInfo
    {
    }

    /// <inheritdoc cref="Geometry3DSaveInfo" />
    [SaveInfoContract("Prism", Description = "棱柱体")]
    public class PrismSaveInfo : Geometry3DSaveInfo
    {
        /// <summary>
        ///     底面的边数
        /// </summary>
        [SaveInfoMember("SideCount", Description = "底面的边数")]
        public int SideCount { get; set; }
    }

    /// <inheritdoc cref="Geometry3DSaveInfo" />
    [SaveInfoContract("Pyramid", Description = "棱锥体")]
    public class PyramidSaveInfo : Geometry3DSaveInfo
    {
        /// <summary>
        ///     底面的边数
        /// </summary>
        [SaveInfoMember("SideCount", Description = "底面的边数")]
        public int SideCount { get; set; }
    }
}
