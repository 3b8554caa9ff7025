/*
 * Turns saved crop-to-shape path data into WPF geometries sized for a target picture. Path strings
 * are parsed with PathFigureCollection.Parse. The Try…Geometry entry points select paths with a
 * predicate on their fill flag, stroke flag and fill mode. They then either merge the figures and
 * rescale the whole result, or, if any selected path records its own width and height, scale each
 * path separately and union them. GetShapePaths and GetCustomGeometry apply the same resizing to
 * stored data rather than returning live geometry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using StandardGeometry = Sytazo.Storage.Standard.Geometry;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal static class PictureCropToShapeInfoParser
    {
        /// <summary>
        /// Returns copies of the saved paths, with each path string rescaled from sizeInfo's source
        /// size to its target size; the input list is left unchanged. A path keeps its original
        /// string if it carries its own width and height, is empty, or fails to parse.
        /// </summary>
        internal static IList<ShapePathSaveInfo> GetShapePaths(
            IReadOnlyList<ShapePathSaveInfo> sourceShapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo)
        {
            List<ShapePathSaveInfo> sizedShapePathSaveInfos = new List<ShapePathSaveInfo>();

            if (sourceShapePathSaveInfos.Count == 0)
            {
                return sizedShapePathSaveInfos;
            }

            foreach (var shapePathSaveInfo in sourceShapePathSaveInfos)
            {
                ShapePathSaveInfo sizedShapePathSaveInfo = new ShapePathSaveInfo
                {
                    Extensions = shapePathSaveInfo.Extensions,
                    FillMode = shapePathSaveInfo.FillMode,
                    IsExtrusionOk = shapePathSaveInfo.IsExtrusionOk,
                    IsFilled = shapePathSaveInfo.IsFilled,
                    IsStroke = shapePathSaveInfo.IsStroke,
                    Path = shapePathSaveInfo.Path,
                    Height = shapePathSaveInfo.Height,
                    Width = shapePathSaveInfo.Width
                };

                sizedShapePathSaveInfos.Add(sizedShapePathSaveInfo);

                // These paths are scaled later by ToPathGeometry from their own stored size, so
                // their text is left as it is.
                if (IsNeedAdaptiveMultiPaths(shapePathSaveInfo))
                {
                    continue;
                }

                if (!TryGetGeometryFromPath(shapePathSaveInfo.Path, out PathGeometry sourcePathGeometry))
                {
                    continue;
                }

                PathGeometry sizedPathGeometry = ResizeGeometry(sourcePathGeometry, sizeInfo);

                if (sizedPathGeometry is not null)
                {
                    // Writing with the invariant culture keeps the decimal separator a dot,
                    // independent of the current culture.
                    sizedShapePathSaveInfo.Path =
                        sizedPathGeometry.Figures.ToString(CultureInfo.InvariantCulture);
                }
            }

            return sizedShapePathSaveInfos;
        }

        /// <summary>
        /// Wraps a resized copy of a custom geometry's path in a new CustomGeometry with the same
        /// GeometryType. Any other geometry, or a custom one whose path is empty or does not parse,
        /// is returned unchanged.
        /// </summary>
        internal static StandardGeometry GetCustomGeometry(StandardGeometry geometry, PictureCropToShapeSizeInfo sizeInfo)
        {
            if (TryGetCustomGeometry(geometry, sizeInfo, out PathGeometry resultPathGeometry))
            {
                CustomGeometry resultStandardGeometry = new CustomGeometry { GeometryType = geometry.GeometryType };
                // The double cast passes through WPF's Geometry so that a conversion defined on
                // the storage Path type can accept it.
                resultStandardGeometry.Path = (Sytazo.Storage.Standard.Path)(System.Windows.Media.Geometry)resultPathGeometry;

                return resultStandardGeometry;
            }

            return geometry;
        }

        /// <summary>
        /// A path needs per-path scaling when it records a positive width and height. A null width
        /// or height makes the lifted comparison false.
        /// </summary>
        internal static bool IsNeedAdaptiveMultiPaths(ShapePathSaveInfo shapePathSaveInfo)
        {
            return shapePathSaveInfo.Width > 0 && shapePathSaveInfo.Height > 0;
        }

        /// <summary>
        /// True only when there are no shape paths at all and the geometry is a CustomGeometry.
        /// </summary>
        internal static bool IsCustomGeometryUsed(StandardGeometry geometry,
            IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos)
        {
            return !shapePathSaveInfos.Any() && geometry is CustomGeometry;
        }

        /// <summary>
        /// Returns true whenever the custom path parses to at least one figure. If resizing yields
        /// null, the parsed geometry is returned at its original size.
        /// </summary>
        internal static bool TryGetCustomGeometry(StandardGeometry geometry,
            PictureCropToShapeSizeInfo sizeInfo, out PathGeometry pathGeometry)
        {
            pathGeometry = null;

            if (geometry is not CustomGeometry customGeometry)
            {
                return false;
            }

            string path = customGeometry.Path.Value;

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            pathGeometry = new PathGeometry();
            PathFigureCollection pathFigures = new PathFigureCollection();

            // A malformed path string makes Parse throw, and that is reported as false.
            try
            {
                foreach (PathFigure pathFigure in PathFigureCollection.Parse(path))
                {
                    pathFigures.Add(pathFigure);
                }
            }
            catch (Exception)
            {
                return false;
            }

            pathGeometry.Figures = pathFigures;
            pathGeometry.FillRule = FillRule.Nonzero;

            if (pathFigures.Any())
            {
                PathGeometry sizedPathGeometry = ResizeGeometry(pathGeometry, sizeInfo);

                if (sizedPathGeometry is not null)
                {
                    pathGeometry = sizedPathGeometry;
                }
                
                return true;
            }

            return false;
        }

        internal static bool TryGetClipGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo, out PathGeometry pathGeometry)
        {
            return TryGetCombinedGeometry(shapePathSaveInfos, sizeInfo, ClipGeometryAssert, out pathGeometry);
        }

        internal static bool TryGetStrokeGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo,
            out PathGeometry pathGeometry)
        {
            return TryGetCombinedGeometry(shapePathSaveInfos, sizeInfo, StrokeGeometryAssert, out pathGeometry);
        }

        internal static bool TryGetDarkenGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo,
            out PathGeometry pathGeometry)
        {
            return TryGetCombinedGeometry(shapePathSaveInfos, sizeInfo, DarkenGeometryAssert, out pathGeometry);
        }

        internal static bool TryGetDarkenLessGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo,
            out PathGeometry pathGeometry)
        {
            return TryGetCombinedGeometry(shapePathSaveInfos, sizeInfo, DarkenLessGeometryAssert, out pathGeometry);
        }

        internal static bool TryGetLightenGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo,
            out PathGeometry pathGeometry)
        {
            return TryGetCombinedGeometry(shapePathSaveInfos, sizeInfo, LightenGeometryAssert, out pathGeometry);
        }

        internal static bool TryGetLightenLessGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo,
            out PathGeometry pathGeometry)
        {
            return TryGetCombinedGeometry(shapePathSaveInfos, sizeInfo, LightenLessGeometryAssert, out pathGeometry);
        }

        private static bool StrokeGeometryAssert(ShapePathSaveInfo shapePathSaveInfo) => shapePathSaveInfo.IsStroke;

        /// <summary>
        /// The clip takes every path except those that are stroked but not filled. For example, a
        /// path with both flags false still counts toward the clip area.
        /// </summary>
        private static bool ClipGeometryAssert(ShapePathSaveInfo shapePathSaveInfo) =>
            shapePathSaveInfo.IsFilled ||
            !shapePathSaveInfo.IsStroke;

        /// <summary>
        /// The four effect predicates accept only filled paths and differ only in the FillMode they
        /// match.
        /// </summary>
        private static bool DarkenGeometryAssert(ShapePathSaveInfo shapePathSaveInfo) =>
            shapePathSaveInfo.IsFilled && shapePathSaveInfo.FillMode == FillMode.Darken;

        private static bool DarkenLessGeometryAssert(ShapePathSaveInfo shapePathSaveInfo) =>
            shapePathSaveInfo.IsFilled && shapePathSaveInfo.FillMode == FillMode.DarkenLess;

        private static bool LightenGeometryAssert(ShapePathSaveInfo shapePathSaveInfo) =>
            shapePathSaveInfo.IsFilled && shapePathSaveInfo.FillMode == FillMode.Lighten;

        private static bool LightenLessGeometryAssert(ShapePathSaveInfo shapePathSaveInfo) =>
            shapePathSaveInfo.IsFilled && shapePathSaveInfo.FillMode == FillMode.LightenLess;

        /// <summary>
        /// Returns false, leaving geometry null, when the input is null or empty or when no
        /// selected path yields a figure.
        /// </summary>
        private static bool TryGetCombinedGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo, Func<ShapePathSaveInfo, bool> assertFunc, out PathGeometry geometry)
        {
            geometry = null;

            if (shapePathSaveInfos == null || shapePathSaveInfos.Count == 0)
            {
                return false;
            }

            var filteredShapePaths = shapePathSaveInfos.Where(assertFunc).ToList();

            // A single selected path with its own width and height is enough to switch the whole
            // selection to per-path scaling and union.
            if (filteredShapePaths.Any(IsNeedAdaptiveMultiPaths))
            {
                geometry = GetCombinedGeometryWithScaleTransform(filteredShapePaths, sizeInfo);
            }
            else
            {
                geometry = GetCombinedGeometry(filteredShapePaths, sizeInfo);
            }

            return geometry is not null;
        }

        /// <summary>
        /// Figures from all paths are concatenated rather than unioned, so the Nonzero fill rule
        /// settles overlaps. The combined bounds are rescaled as one unit, which keeps the paths'
        /// relative positions.
        /// </summary>
        private static PathGeometry GetCombinedGeometry(IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos,
            PictureCropToShapeSizeInfo sizeInfo)
        {
            PathGeometry combinedPathGeometry = new PathGeometry();
            PathFigureCollection combinedPathFigures = new PathFigureCollection();

            foreach (ShapePathSaveInfo shapePathSaveInfo in shapePathSaveInfos)
            {
                string path = shapePathSaveInfo.Path;

                if (string.IsNullOrEmpty(path))
                {
                    continue;
                }

                try
                {
                    PathFigureCollection pathFigures = PathFigureCollection.Parse(path);

                    if (!pathFigures.Any())
                    {
                        continue;
                    }

                    foreach (PathFigure pathFigure in pathFigures)
                    {
                        // Copying IsFilled onto each figure stops stroke-only paths from adding
                        // fill.
                        pathFigure.IsFilled = shapePathSaveInfo.IsFilled;
                        combinedPathFigures.Add(pathFigure);
                    }
                }
                catch (Exception)
                {
                    // A path that fails to parse is skipped, and the remaining paths still
                    // combine.
                    continue;
                }
            }

            combinedPathGeometry.Figures = combinedPathFigures;
            combinedPathGeometry.FillRule = FillRule.Nonzero;

            bool anyFigure = combinedPathFigures.Any();

            if (anyFigure)
            {
                PathGeometry sizedPathGeometry = ResizeGeometry(combinedPathGeometry, sizeInfo);

                if (sizedPathGeometry is not null)
                {
                    combinedPathGeometry = sizedPathGeometry;
                }
            }

            // Returns null rather than an empty geometry when nothing parsed, and
            // TryGetCombinedGeometry treats that as failure.
            return anyFigure ? combinedPathGeometry : null;
        }

        private static PathGeometry GetCombinedGeometryWithScaleTransform(
            IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos, PictureCropToShapeSizeInfo sizeInfo)
        {
            PathGeometry combinedPathGeometry = null;

            foreach (ShapePathSaveInfo shapePathSaveInfo in shapePathSaveInfos)
            {
                PathGeometry pathGeometry = ToPathGeometry(shapePathSaveInfo, sizeInfo);

                if (pathGeometry is null)
                {
                    continue;
                }

                // Each further path is unioned with the running result. Paths that fail to parse
                // are skipped, and if none parse the result stays null.
                combinedPathGeometry = combinedPathGeometry is null
                    ? PathGeometry.CreateFromGeometry(pathGeometry)
                    : System.Windows.Media.Geometry.Combine(combinedPathGeometry, pathGeometry, GeometryCombineMode.Union, Transform.Identity);
            }

            return combinedPathGeometry;
        }

        /// <summary>
        /// A path with its own size is scaled by target size divided by stored size; for example,
        /// stored width 100 and target 250 gives 2.5, while a non-positive target keeps 1. Every
        /// other path goes through ResizeGeometry.
        /// </summary>
        private static PathGeometry ToPathGeometry(ShapePathSaveInfo shapePathSaveInfo,
            PictureCropToShapeSizeInfo sizeInfo)
        {
            if (!TryGetGeometryFromPath(shapePathSaveInfo.Path, out PathGeometry pathGeometry))
            {
                return default(PathGeometry);
            }

            if (IsNeedAdaptiveMultiPaths(shapePathSaveInfo))
            {
                double horizontalScale = 1.0;

                if (shapePathSaveInfo.Width > 0)
                {
                    if (sizeInfo.TargetSize.Width > 0)
                    {
                        horizontalScale = sizeInfo.TargetSize.Width / shapePathSaveInfo.Width.Value;
                    }
                }

                double verticalScale = 1.0;

                if (shapePathSaveInfo.Height > 0)
                {
                    if (sizeInfo.TargetSize.Height > 0)
                    {
                        verticalScale = sizeInfo.TargetSize.Height / shapePathSaveInfo.Height.Value;
                    }
                }

                // Scales within 0.001 of 1 on both axes count as no change, and no transform is
                // added.
                if (Math.Abs(horizontalScale - 1.0) > 0.001 || Math.Abs(verticalScale - 1.0) > 0.001)
                {
                    TransformGroup transformGroup = new TransformGroup();
                    // The geometry's existing transform goes first, so the new scale is applied
                    // after it.
                    transformGroup.Children.Add(pathGeometry.Transform);

                    transformGroup.Children.Add(new ScaleTransform()
                    {
                        ScaleX = horizontalScale,
                        ScaleY = verticalScale
                    });

                    pathGeometry.Transform = transformGroup;
                }
            }
            else
            {
                return ResizeGeometry(pathGeometry, sizeInfo);
            }

            return pathGeometry;
        }

        /// <summary>
        /// The requested size is the geometry's own bounds scaled on each axis by target/source, so
        /// a shape covering part of the source covers the same share of the target. For example,
        /// bounds width 50, source 100 and target 300 give 150. Returns null for a null geometry or
        /// when the helper's result is not a PathGeometry.
        /// </summary>
        private static PathGeometry ResizeGeometry(PathGeometry geometry, PictureCropToShapeSizeInfo sizeInfo)
        {
            if (geometry is null)
            {
                return default(PathGeometry);
            }

            var geometryBounds = geometry.Bounds;

            double resultWidth = geometryBounds.Width / sizeInfo.SourceSize.Width * sizeInfo.TargetSize.Width;
            double resultHeight = geometryBounds.Height / sizeInfo.SourceSize.Height * sizeInfo.TargetSize.Height;

            return Sytazo.Paint.Images.GeometryHelper.GetResizeGeometry(geometry, new Size(resultWidth, resultHeight)) as PathGeometry;
        }

        /// <summary>
        /// Returns false for an empty string, a parse exception or a string with no figures. Even
        /// then pathGeometry is a new empty PathGeometry, not null, so callers must check the
        /// return value.
        /// </summary>
        private static bool TryGetGeometryFromPath(string path, out PathGeometry pathGeometry)
        {
            pathGeometry = new PathGeometry();
            PathFigureCollection pathFigures = new PathFigureCollection();

            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                PathFigureCollection tempPathFigures = PathFigureCollection.Parse(path);

                if (tempPathFigures.Any() == false)
                {
                    return false;
                }

                foreach (PathFigure pathFigure in tempPathFigures)
                {
                    pathFigures.Add(pathFigure);
                }
            }
            catch (Exception)
            {
                return false;
            }

            pathGeometry.Figures = pathFigures;

            return pathFigures.Any();
        }
    }
}
