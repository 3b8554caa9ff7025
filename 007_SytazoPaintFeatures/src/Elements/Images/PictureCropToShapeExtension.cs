/*
 * Holds the crop-to-shape settings read from a picture's save info and maps them onto the
 * picture's current size. CreateSettingInstance builds a PictureCropToShapeInfo from the first
 * PictureCroppingWithShapeSaveInfo extension and remembers the saved width and height as the
 * source size. Each Get*Geometry method pairs that source size with a requested size and hands the
 * stored geometry or shape paths to PictureCropToShapeInfoParser, returning null when the parser
 * reports failure. ToPictureCroppingWithShapeSaveInfo writes the mapped result back, and extension
 * methods copy line settings to and from LineRahmenInfo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// Pairs the size the stored shape data was saved at with the size it must be mapped to. It is
    /// passed to the parser together with the geometry or shape paths.
    /// </summary>
    internal class PictureCropToShapeSizeInfo
    {
        public PictureCropToShapeSizeInfo(Size sourceSize, Size targetSize)
        {
            SourceSize = sourceSize;
            TargetSize = targetSize;
        }

        public Size SourceSize { get; }

        public Size TargetSize { get; }
    }

    /// <summary>
    /// 存储 PictureCropToShape 所需信息
    /// </summary>
    internal class PictureCropToShapeInfo
    {
        private readonly Size _sourceSize;

        private readonly IReadOnlyList<ShapePathSaveInfo> _sourceShapePaths;

        private readonly Sytazo.Storage.Standard.Geometry _geometry;

        private PictureCropToShapeInfo(Sytazo.Storage.Standard.Geometry geometry, IReadOnlyList<ShapePathSaveInfo> shapePathSaveInfos, Size initialSize)
        {
            _geometry = geometry;
            _sourceSize = initialSize;
            _sourceShapePaths = shapePathSaveInfos;
        }

        /// <summary>
        /// Returns false with a null result when the style has no crop-to-shape extension, and also
        /// when Style or Extensions is null.
        /// </summary>
        public static bool CreateSettingInstance(PictureSaveInfo saveInfo, out PictureCropToShapeInfo cropToShapeInfo)
        {
            var saveInfoCroppingWithShape = saveInfo.Style?.Extensions
                ?.OfType<PictureCroppingWithShapeSaveInfo>()
                .FirstOrDefault();

            if (saveInfoCroppingWithShape == null)
            {
                cropToShapeInfo = null;
                return false;
            }

            var initialSize = new Size(saveInfo.Width, saveInfo.Height);
            // A missing ShapePaths becomes an empty list, so the getters below never receive null
            // paths.
            var shapePathSaveInfos = saveInfoCroppingWithShape.ShapePaths?.ToList() ?? new List<ShapePathSaveInfo>();

            // ToList copies only references, so clearing Width and Height here also changes the
            // ShapePathSaveInfo objects held by the save info. Geometry must be non-null for this
            // call.
            PictureCropToShapeInfoCompatibility.CleanUpWrongWidthAndHeight(saveInfoCroppingWithShape.Geometry, shapePathSaveInfos);

            cropToShapeInfo = new PictureCropToShapeInfo(saveInfoCroppingWithShape.Geometry, shapePathSaveInfos, initialSize)
            {
                LineType = saveInfoCroppingWithShape.LineType,
                Thickness = saveInfoCroppingWithShape.Thickness,
            };

            // When the saved brush is null, Foreground keeps its default. Otherwise the stored
            // brush is converted by an explicit cast.
            if (saveInfoCroppingWithShape.Foreground != null)
            {
                cropToShapeInfo.Foreground = (Brush)saveInfoCroppingWithShape.Foreground;
            }

            return true;
        }

        public Brush Foreground { get; set; }

        public double Thickness { get; set; }

        public LineType LineType { get; set; }

        /// <summary>
        /// 需要此处把 Geometry 按照最新的 pictureSize 进行缩放和偏移
        /// </summary>
        public PathGeometry GetClipGeometry(Size? pictureSize)
        {
            // A null pictureSize falls back to the saved size, so source and target match. For
            // example, a saved 200×100 picture gives SourceSize = TargetSize = 200×100.
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourceSize);

            // Custom-geometry data takes priority over shape paths for both clip and stroke. The
            // darken and lighten getters below consult only the shape paths.
            if(PictureCropToShapeInfoParser.IsCustomGeometryUsed(_geometry, _sourceShapePaths))
            {
                if (!PictureCropToShapeInfoParser.TryGetCustomGeometry(_geometry, cropToShapeSizeInfo, out PathGeometry pathGeometry))
                {
                    return null;
                }

                return pathGeometry;
            }
            else
            {
                if (!PictureCropToShapeInfoParser.TryGetClipGeometry(_sourceShapePaths, cropToShapeSizeInfo, out PathGeometry pathGeometry))
                {
                    return null;
                }

                return pathGeometry;
            }
        }

        /// <summary>
        /// Makes the same choice as GetClipGeometry, except that the shape-path branch asks the
        /// parser for stroke geometry.
        /// </summary>
        public PathGeometry GetStrokeGeometry(Size? pictureSize = null)
        {
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourceSize);

            if(PictureCropToShapeInfoParser.IsCustomGeometryUsed(_geometry, _sourceShapePaths))
            {
                if (!PictureCropToShapeInfoParser.TryGetCustomGeometry(_geometry, cropToShapeSizeInfo, out PathGeometry pathGeometry))
                {
                    return null;
                }

                return pathGeometry;
            }
            else
            {
                if (!PictureCropToShapeInfoParser.TryGetStrokeGeometry(_sourceShapePaths, cropToShapeSizeInfo, out PathGeometry pathGeometry))
                {
                    return null;
                }

                return pathGeometry;
            }
        }

        /// <summary>
        /// The four darken and lighten variants differ only in which parser method they call. Each
        /// returns null when that parser reports failure.
        /// </summary>
        public PathGeometry GetDarkenGeometry(Size? pictureSize = null)
        {
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourceSize);

            if (!PictureCropToShapeInfoParser.TryGetDarkenGeometry(_sourceShapePaths, cropToShapeSizeInfo, out PathGeometry pathGeometry))
            {
                return null;
            }

            return pathGeometry;
        }

        public PathGeometry GetDarkenLessGeometry(Size? pictureSize = null)
        {
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourceSize);

            if (!PictureCropToShapeInfoParser.TryGetDarkenLessGeometry(_sourceShapePaths, cropToShapeSizeInfo, out PathGeometry pathGeometry))
            {
                return null;
            }

            return pathGeometry;
        }

        public PathGeometry GetLightenGeometry(Size? pictureSize = null)
        {
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourceSize);

            if (!PictureCropToShapeInfoParser.TryGetLightenGeometry(_sourceShapePaths, cropToShapeSizeInfo, out PathGeometry pathGeometry))
            {
                return null;
            }

            return pathGeometry;
        }

        public PathGeometry GetLightenLessGeometry(Size? pictureSize = null)
        {
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize ?? _sourceSize);

            if (!PictureCropToShapeInfoParser.TryGetLightenLessGeometry(_sourceShapePaths, cropToShapeSizeInfo, out PathGeometry pathGeometry))
            {
                return null;
            }

            return pathGeometry;
        }

        /// <summary>
        /// Unlike the getters, pictureSize is required here. The saved paths, and a custom geometry
        /// if one is used, are expressed for that size, while any other geometry is written back
        /// unchanged.
        /// </summary>
        public PictureCroppingWithShapeSaveInfo ToPictureCroppingWithShapeSaveInfo(Size pictureSize)
        {
            PictureCropToShapeSizeInfo cropToShapeSizeInfo = GetCropToShapeSizeInfo(pictureSize);

            IList<ShapePathSaveInfo> shapePaths = PictureCropToShapeInfoParser.GetShapePaths(_sourceShapePaths, cropToShapeSizeInfo);

            Sytazo.Storage.Standard.Geometry geometry = _geometry;

            if (PictureCropToShapeInfoParser.IsCustomGeometryUsed(_geometry, _sourceShapePaths))
            {
                geometry = PictureCropToShapeInfoParser.GetCustomGeometry(_geometry, cropToShapeSizeInfo);
            }

            return new PictureCroppingWithShapeSaveInfo()
            {
                ShapePaths = shapePaths,
                Foreground = (Sytazo.Storage.Standard.Brush)Foreground,
                Thickness = Thickness,
                Geometry = geometry,
                LineType = LineType
            };
        }

        /// <summary>
        /// Every call builds a fresh size pair whose source side is the size captured at creation.
        /// Repeated resizes therefore always start from the original data instead of compounding.
        /// </summary>
        private PictureCropToShapeSizeInfo GetCropToShapeSizeInfo(Size pictureSize)
        {
            return new PictureCropToShapeSizeInfo(_sourceSize, pictureSize);
        }
    }

    /// <summary>
    /// Unless the geometry type is one of the listed names, every stored shape path has its Width
    /// and Height set to null.
    /// </summary>
    internal static class PictureCropToShapeInfoCompatibility
    {
        public static void CleanUpWrongWidthAndHeight(Sytazo.Storage.Standard.Geometry geometry, IList<ShapePathSaveInfo> shapePathSaveInfos)
        {
            // The lookup is an exact, case-sensitive string match against the array below.
            if (HasWidthAndHeightGeometries.Contains(geometry.GeometryType))
            {
                return;
            }

            foreach (var shapePathSaveInfo in shapePathSaveInfos)
            {
                shapePathSaveInfo.Width = null;
                shapePathSaveInfo.Height = null;
            }
        }

        static readonly string[] HasWidthAndHeightGeometries = new string[]
        {
            "Custom_PPTX_Cloud",
            "Custom_PPTX_CloudCallout",
            "Custom_PPTX_FlowChartProcess",
            "Custom_PPTX_FlowChartDecision",
            "Custom_PPTX_FlowChartInputOutput",
            "Custom_PPTX_FlowChartPredefinedProcess",
            "Custom_PPTX_FlowChartInternalStorage",
            "Custom_PPTX_FlowChartDocument",
            "Custom_PPTX_FlowChartMultidocument",
            "Custom_PPTX_FlowChartTerminator",
            "Custom_PPTX_FlowChartPreparation",
            "Custom_PPTX_FlowChartManualInput",
            "Custom_PPTX_FlowChartManualOperation",
            "Custom_PPTX_FlowChartOffpageConnector",
            "Custom_PPTX_FlowChartPunchedCard",
            "Custom_PPTX_FlowChartPunchedTape",
            "Custom_PPTX_FlowChartCollate",
            "Custom_PPTX_FlowChartSort",
            "Custom_PPTX_FlowChartExtract",
            "Custom_PPTX_FlowChartMerge",
            "Custom_PPTX_FlowChartOnlineStorage",
            "Custom_PPTX_FlowChartMagneticDisk",
            "Custom_PPTX_FlowChartMagneticDrum",
            "Custom_PPTX_FlowChartDisplay",
            "Custom_PPTX_IrregularSeal1",
            "Custom_PPTX_IrregularSeal2"
        };
    }

    internal static class PictureCropToShapeInfoExtension
    {
        /// <summary>
        /// A null info leaves all three settings untouched. Any frame type other than the two
        /// dashed ones maps to a solid line.
        /// </summary>
        internal static void UpdateByLineRahmenInfo(this PictureCropToShapeInfo cropToShapeInfo, LineRahmenInfo lineRahmenInfo)
        {
            if (lineRahmenInfo == null)
            {
                return;
            }

            cropToShapeInfo.Foreground = lineRahmenInfo.LineRahmenBrush;
            cropToShapeInfo.Thickness = lineRahmenInfo.LineRahmenThickness;
            cropToShapeInfo.LineType = lineRahmenInfo.PictureRahmenType switch
            {
                PictureRahmenType.DotDashFrame => LineType.Dot,
                PictureRahmenType.LongDashFrame => LineType.Long,
                PictureRahmenType.NormalFrame => LineType.Solid,
                _ => LineType.Solid
            };
        }

        /// <summary>
        /// The mapping does not round-trip exactly. Both Dash and Dot become DotDashFrame, which
        /// maps back to Dot. A foreground that is not a SolidColorBrush, including null, is
        /// replaced by red.
        /// </summary>
        internal static LineRahmenInfo ToLineRahmenInfo(this PictureCropToShapeInfo cropToShapeInfo)
        {
            PictureRahmenType type = cropToShapeInfo.LineType switch
            {
                LineType.Dash => PictureRahmenType.DotDashFrame,
                LineType.Dot => PictureRahmenType.DotDashFrame,
                LineType.Long => PictureRahmenType.LongDashFrame,
                _ => PictureRahmenType.NormalFrame,
            };

            return new LineRahmenInfo(type, cropToShapeInfo.Thickness, cropToShapeInfo.Foreground as SolidColorBrush ?? Brushes.Red);
        }
    }
}
