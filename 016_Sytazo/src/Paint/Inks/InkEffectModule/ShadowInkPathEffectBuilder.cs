/*
 * Builds the WPF paths for an effect ink. The union of all ink outlines becomes the main path, and
 * up to two shadow paths are derived from the same outline. Each path may be widened and shifted
 * right or down by its Offset, and each shadow may be cut by the final main shape. Shadows are
 * inserted at the front of the list, so they render beneath the main path. Create also returns a
 * container rectangle sized from the unshifted outline and adjusted by ContainerOffset and
 * ContainerExpandSize, and GetLocationOffset computes a matching position shift from the same
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Windows.Mathematics;
using Shapes = System.Windows.Shapes;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    public class ShadowInkPathEffectBuilder : IPathEffectBuilder
    {
        /// <summary>
        /// 画笔
        /// </summary>
        public PathEffectProperty? MainPathEffectProperty { get; set; } = null;

        /// <summary>
        /// 阴影
        /// </summary>
        public PathEffectProperty? ShadowPathEffectProperty { get; set; } = null;
        
        /// <summary>
        /// 第二阴影
        /// </summary>
        public PathEffectProperty? SecondShadowPathEffectProperty { get; set; } = null;


        /// <summary>
        /// 阴影是否需要被画笔裁剪
        /// </summary>
        public bool ShouldClipShadowByMain { get; set; } = false;

        /// <summary>
        /// 第二阴影是否需要被画笔裁剪
        /// </summary>
        public bool ShouldClipSecondShadowByMain { get; set; } = false;

        /// <summary>
        /// 容器偏移量
        /// </summary>
        public Vector ContainerOffset { get; set; } = new Vector(0, 0);

        /// <summary>
        /// 容器扩充大小
        /// </summary>
        public Size ContainerExpandSize { get; set; } = new Size(0, 0);

        public (List<Shapes.Path> Paths, Rect ActualBounds) Create(IEnumerable<Ink> inks, out Rect? originMainPathBounds)
        {
            // At least one of the three path properties must be set, or an ArgumentException is
            // thrown.
            if (ShadowPathEffectProperty is null && MainPathEffectProperty is null && SecondShadowPathEffectProperty is null)
            {
                throw new ArgumentException();
            }

            var pathList = new List<Shapes.Path>();
            var inksList = inks.ToList();

            // The outline is null only when the ink list is empty; that case returns an empty list
            // and Rect.Empty.
            PathGeometry originGeometry = CreateOriginGeometryFromInks(inksList);

            originMainPathBounds = originGeometry?.Bounds;
            if (originGeometry == null)
            {
                return (pathList, Rect.Empty);
            }
            
            // Without a main property, this path is never added to the list. Its Data stays the
            // plain outline and serves only as the shadows' clip shape.
            Shapes.Path mainPath = new Shapes.Path { Data = originGeometry, Fill = Brushes.Red };
            if (MainPathEffectProperty != null)
            {
                mainPath.Fill = MainPathEffectProperty.Fill;
                mainPath.Stroke = MainPathEffectProperty.Stroke;
                mainPath.StrokeThickness = MainPathEffectProperty.StrokeThickness;
                mainPath.StrokeDashArray = MainPathEffectProperty.StrokeDashArray;
                mainPath.StrokeDashCap = MainPathEffectProperty.StrokeDashCap;
                mainPath.StrokeDashOffset = MainPathEffectProperty.StrokeDashOffset;

                // 虽然此处先渲染阴影，但阴影会被后续上层渲染的主笔迹遮挡，类似于导出效果。
                var catchPath = GetFinalPath(inksList, MainPathEffectProperty, mainPath.Data.Clone());
                Vector locationOffset = MainPathEffectProperty.Offset;

                // Only displacement to the right or down is accepted; a negative component on
                // either axis throws NotSupportedException.
                if (locationOffset.X < 0 || locationOffset.Y < 0)
                {
                    throw new NotSupportedException("暂时只支持向右下角的阴影");
                }

                // A zero offset skips the translation and keeps the geometry as it is.
                if (locationOffset.X != 0 || locationOffset.Y != 0)
                {
                    catchPath.Transform = new TranslateTransform(locationOffset.X, locationOffset.Y);
                    // 由于偏移矩阵的应用只限于 data，故需要合并，重置偏移量，否则 InkPresenter 的裁剪逻辑会生效，导致大部分阴影都被裁剪
                    // 核心问题在于 data 和 line 的区别，使用 line 就无需重置偏移量。
                    catchPath = Geometry.Combine(catchPath, Geometry.Empty, GeometryCombineMode.Union, Transform.Identity);
                }

                // The main path now holds the widened and shifted geometry, and the shadow
                // clipping below uses this final shape.
                mainPath.Data = catchPath;
                pathList.Add(mainPath);
            }

            if (ShadowPathEffectProperty != null)
            {
                // Inserting at index 0 places the shadow before the main path, so the shadow is
                // drawn underneath it.
                pathList.Insert(0, CreateShadowPath(inksList, ShadowPathEffectProperty, originGeometry, mainPath.Data, ShouldClipShadowByMain));
            }
            
            if (SecondShadowPathEffectProperty != null)
            {
                // The second shadow is inserted after the first, so the final order is second
                // shadow, shadow, main path, from bottom to top.
                pathList.Insert(0, CreateShadowPath(inksList, SecondShadowPathEffectProperty, originGeometry, mainPath.Data, ShouldClipSecondShadowByMain));
            }

            // The bounds always have a value here, so the rectangle starts at (0,0) with the
            // outline's size. For example, an outline at (100,50,40,20) with ContainerOffset (2,3)
            // and ContainerExpandSize (5,5) becomes (2,3,45,25).
            Rect actualBounds = !originMainPathBounds.HasValue ? mainPath.Data.Bounds :
                new Rect(new Point(0, 0), originMainPathBounds.Value.Size);
            actualBounds.Location = new Point(actualBounds.Location.X + ContainerOffset.X, actualBounds.Location.Y + ContainerOffset.Y);
            actualBounds.Size = new Size(actualBounds.Width + ContainerExpandSize.Width, actualBounds.Height + ContainerExpandSize.Height);
            return (pathList, actualBounds);
        }

        private static PathGeometry CreateOriginGeometryFromInks(List<Ink> inksList)
        {
            PathGeometry originGeometry = null;
            foreach (var ink in inksList)
            {
                // Each ink's InnerStroke supplies its own drawing attributes, so this outline
                // keeps every ink's own width and tip.
                var inkGeometry = ink.InnerStroke.GetGeometry();
                if (originGeometry == null)
                {
                    originGeometry = PathGeometry.CreateFromGeometry(inkGeometry);
                }
                else
                {
                    originGeometry = Geometry.Combine(originGeometry, inkGeometry, GeometryCombineMode.Union, Transform.Identity);
                }
            }

            return originGeometry;
        }

        /// <summary>
        /// 需要确保调用它时 Path.Data 中的偏移已经去掉，和导出一致
        /// </summary>
        private Shapes.Path CreateShadowPath(IEnumerable<Ink> inks, PathEffectProperty shadowPathEffectProperty, Geometry originGeometry, Geometry mainGeometry, bool clipByMain)
        {
            Vector locationOffset = shadowPathEffectProperty.Offset;
            // Only displacement to the right or down is accepted, the same as for the main path.
            if (locationOffset.X < 0 || locationOffset.Y < 0)
            {
                throw new NotSupportedException("暂时只支持向右下角的阴影");
            }

            // The outline is cloned so that setting Transform below changes only this copy and not
            // the outline shared with the main path and the other shadow.
            var shadowOriginGeometry = originGeometry.Clone();
            var catchPath = GetFinalPath(inks, shadowPathEffectProperty, shadowOriginGeometry);

            if (locationOffset.X != 0 || locationOffset.Y != 0)
            {
                catchPath.Transform = new TranslateTransform(locationOffset.X, locationOffset.Y);
                // 由于偏移矩阵的应用只限于 data，故需要合并，重置偏移量，否则 InkPresenter 的裁剪逻辑会生效，导致大部分阴影都被裁剪
                // 核心问题在于 data 和 line 的区别，使用 line 就无需重置偏移量。
                catchPath = Geometry.Combine(catchPath, Geometry.Empty, GeometryCombineMode.Union, Transform.Identity);
            }

            // 裁分
            if (clipByMain)
            {
                // Excluding the main shape leaves only the part of the shadow that sticks out
                // beyond the main ink.
                catchPath = Geometry.Combine(catchPath, mainGeometry, GeometryCombineMode.Exclude, Transform.Identity);
            }

            var shadowPath = new Shapes.Path
            {
                Data = catchPath, 
                Fill = shadowPathEffectProperty.Fill,
                Stroke = shadowPathEffectProperty.Stroke, 
                StrokeThickness = shadowPathEffectProperty.StrokeThickness,
                StrokeDashOffset = shadowPathEffectProperty.StrokeDashOffset, 
                StrokeDashCap = shadowPathEffectProperty.StrokeDashCap
            };

            // The dash array is assigned only when present; otherwise the Path keeps its default.
            if (shadowPathEffectProperty.StrokeDashArray != null)
            {
                shadowPath.StrokeDashArray = shadowPathEffectProperty.StrokeDashArray;
            }

            return shadowPath;
        }

        /// <summary>
        /// 加宽粗细不为 0 时根据笔迹重新创建加宽后的几何图形，否则使用传入的几何图形
        /// </summary>
        private static Geometry GetFinalPath(IEnumerable<Ink> inks, PathEffectProperty pathEffectProperty, Geometry geometry)
        {
            // A widen thickness equal to zero keeps the given geometry. Otherwise the outline is
            // rebuilt from the ink points, already moved to the origin, and falls back to the
            // given geometry if no ink has three points.
            var catchPath = Nearly.Equals(pathEffectProperty.WidenStrokeThickness, 0) ?
                geometry : InkGeometryHelper.CreateGeometryFromInks(inks, pathEffectProperty.WidenStrokeThickness, out _);
            return catchPath ?? geometry;
        }

        /// <summary>
        /// 获取位置偏移
        /// </summary>
        public Vector GetLocationOffset()
        {
            PathEffectProperty mainPathEffectProperty = MainPathEffectProperty;
            PathEffectProperty shadowPathEffectProperty = ShadowPathEffectProperty;
            PathEffectProperty secondShadowPathEffectProperty = SecondShadowPathEffectProperty;

            // The first non-null property, in the order main, shadow, second shadow, supplies both
            // terms, and only the widen term is divided by 4. For example, ContainerOffset (2,0),
            // widen 8 and Offset (3,4) give (7,6).
            double locationOffsetX = ContainerOffset.X + (mainPathEffectProperty?.WidenStrokeThickness 
                ?? shadowPathEffectProperty?.WidenStrokeThickness ?? secondShadowPathEffectProperty?.WidenStrokeThickness ?? 0) / 4
                                     + (mainPathEffectProperty?.Offset.X ?? shadowPathEffectProperty?.Offset.X ?? secondShadowPathEffectProperty?.Offset.X ?? 0);

            double locationOffsetY = ContainerOffset.Y + (mainPathEffectProperty?.WidenStrokeThickness
                ?? shadowPathEffectProperty?.WidenStrokeThickness ?? secondShadowPathEffectProperty?.WidenStrokeThickness ?? 0) / 4
                                     + (mainPathEffectProperty?.Offset.Y ?? shadowPathEffectProperty?.Offset.Y ?? secondShadowPathEffectProperty?.Offset.Y ?? 0);

            return new Vector(locationOffsetX, locationOffsetY);
        }
    }
}
