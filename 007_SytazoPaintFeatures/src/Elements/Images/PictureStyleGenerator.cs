/*
 * Builds picture styling on the Picture's style frame host. Preset styles become shadow or
 * reflection effects or a frame setting. Image frames become either white clipped outlines or
 * nine-patch and tiled frame artwork chosen by width index. Line frames become a solid, dash-dot
 * or long-dash outline. Each entry point first clears or removes the frame host and inner clip so
 * that the new style replaces the old one. The two frame builders finish by calling UpdateLayout
 * on the host and then SetEffect on the element effect, in that order. Two static tables hold
 * shadow offset controllers and rigid-bounds geometries keyed by frame type.
 */
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;
using GeometryHelper = Sytazo.Paint.Framework.GeometryHelper;
using Sytazo.Windows.Mathematics;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Images
{
    internal static class PictureStyleGenerator
    {
        /// <summary>
        /// Shadow offset controller for each frame type: five types use a single Thickness, uniform
        /// or set per side, while FrameInnerShadowAround, FlowerPhotoFrame and CrossPhotoFrame use
        /// a list of three. Types with no entry, such as RoundRectFrame, EllipseFrame and the line
        /// frames, make the indexer throw KeyNotFoundException.
        /// </summary>
        internal static readonly Dictionary<PictureRahmenType, IBoundsOffsetController> RahmanShadowOffset = new Dictionary<PictureRahmenType, IBoundsOffsetController>
        {
            { PictureRahmenType.RectFrame, new FrameShadowOffset(new Thickness(19.5)) },
            { PictureRahmenType.FrameShadowBottom, new FrameShadowOffset(new Thickness(11.5, 11.5, 11.5, 14.5)) },
            { PictureRahmenType.StampPhotoFrame, new FrameShadowOffset(new Thickness(7.5)) },
            { PictureRahmenType.ArrowPhotoFrame, new FrameShadowOffset(new Thickness(15.6)) },
            { PictureRahmenType.RectOverlapFrame, new FrameShadowOffset(new Thickness(19.5)) },
            { PictureRahmenType.FrameInnerShadowAround, new MutilImageFrameShadowOffset(new List<Thickness>
                {
                    new Thickness(17),
                    new Thickness(12),
                    new Thickness(17)
                })
            },
            { PictureRahmenType.FlowerPhotoFrame, new MutilImageFrameShadowOffset(new List<Thickness>
                {
                    new Thickness(15.6),
                    new Thickness(15.6),
                    new Thickness(10.6)
                })
            },
            { PictureRahmenType.CrossPhotoFrame, new MutilImageFrameShadowOffset(new List<Thickness>
                {
                    new Thickness(32),
                    new Thickness(32,30,32,32),
                    new Thickness(35)
                })
            },
        };
        /// <summary>
        /// Rigid-bounds geometry for each frame type. RectFrame, FrameShadowBottom and
        /// StampPhotoFrame use the parameterless geometry, four types pass three Thickness values,
        /// and RectOverlapFrame has its own geometry class. EllipseFrame, RoundRectFrame,
        /// CurveRhombusFrame and the line frames have no entry.
        /// </summary>
        internal static readonly Dictionary<PictureRahmenType, IImageRahmenRigidBoundsGeometry> RigidBoundsOffset = new Dictionary<PictureRahmenType, IImageRahmenRigidBoundsGeometry>
        {
            { PictureRahmenType.RectFrame, new ImageRahmenRigidBoundsGeometry() },
            { PictureRahmenType.FrameShadowBottom, new ImageRahmenRigidBoundsGeometry() },
            { PictureRahmenType.FrameInnerShadowAround, new ImageRahmenRigidBoundsGeometry(new Thickness(11), new Thickness(21), new Thickness(31)) },
            { PictureRahmenType.ArrowPhotoFrame, new ImageRahmenRigidBoundsGeometry(new Thickness(15.6), new Thickness(25.6), new Thickness(30.6)) },
            { PictureRahmenType.FlowerPhotoFrame, new ImageRahmenRigidBoundsGeometry(new Thickness(17), new Thickness(27), new Thickness(32)) },
            { PictureRahmenType.CrossPhotoFrame, new ImageRahmenRigidBoundsGeometry(new Thickness(31), new Thickness(37), new Thickness(51)) },
            { PictureRahmenType.StampPhotoFrame, new ImageRahmenRigidBoundsGeometry() },
            { PictureRahmenType.RectOverlapFrame, new RectOverlapFrameRigidBoundsGeometry() },
        };

        /// <summary>
        /// Empty and EmptyPicture return before anything is touched, so the current style survives.
        /// Any other value resets effects, sets the stored frame to Empty with width index 0, and
        /// clears the host and clip, so the preset replaces what was there. ElementEffect is
        /// dereferenced with !, so the picture must have one.
        /// </summary>
        internal static void UpdatePresetStyle(Picture picture, PicturePresetStyleType pictureStyleType)
        {
            if (pictureStyleType == PicturePresetStyleType.Empty || pictureStyleType == PicturePresetStyleType.EmptyPicture) return;

            picture.ElementEffect!.ClearEffect();
            picture.PictureRahmenInfo = new ImageRahmenInfo(PictureRahmenType.Empty, 0);
            picture.ClearStyleFrameHost();
            picture.ClearInnerClip();

            // None removes the host entirely instead of leaving a cleared one.
            if (pictureStyleType == PicturePresetStyleType.None)
            {
                picture.RemoveStyleFrameHost();
                return;
            }

            // The shadow and reflection presets remove the host because they only set
            // ElementEffect properties. Frame presets pass a new frame info with width index 1 to
            // SetPictureRahmenInfo. The EmptyPressMirror presets keep only the reset done above.
            switch (pictureStyleType)
            {
                case PicturePresetStyleType.None:
                case PicturePresetStyleType.EmptyPicture:
                case PicturePresetStyleType.EmptyPressMirror:
                case PicturePresetStyleType.EmptyPressMirrorRound:
                    break;
                case PicturePresetStyleType.ShadowAround:
                    picture.RemoveStyleFrameHost();
                    picture.ElementEffect.ShadowType = ShadowType.ShadowAround;
                    picture.ElementEffect.ShadowOffset = 1;
                    break;
                case PicturePresetStyleType.Reflection:
                    picture.RemoveStyleFrameHost();
                    picture.ElementEffect.ReflectionType = ReflectionType.Normal;
                    break;
                case PicturePresetStyleType.FrameShadowAround:
                    picture.SetPictureRahmenInfo(new ImageRahmenInfo(PictureRahmenType.RectFrame, 1), false);
                    break;
                case PicturePresetStyleType.FrameShadowBottom:
                    picture.SetPictureRahmenInfo(new ImageRahmenInfo(PictureRahmenType.FrameShadowBottom, 1), false);
                    break;
                case PicturePresetStyleType.FrameInnerShadowAround:
                    picture.SetPictureRahmenInfo(new ImageRahmenInfo(PictureRahmenType.FrameInnerShadowAround, 1), false);
                    break;
                case PicturePresetStyleType.RoundRectFrame:
                    picture.SetPictureRahmenInfo(new ImageRahmenInfo(PictureRahmenType.RoundRectFrame, 1), false);
                    break;
                case PicturePresetStyleType.CurveRhombusFrame:
                    picture.SetPictureRahmenInfo(new ImageRahmenInfo(PictureRahmenType.CurveRhombusFrame, 1), false);
                    break;
                case PicturePresetStyleType.EllipseFrame:
                    // EllipseFrame is the only frame preset that also picks a shadow type; it is
                    // set before the frame info is applied.
                    picture.ElementEffect.ShadowType = ShadowType.ShadowSurroundRound;
                    picture.SetPictureRahmenInfo(new ImageRahmenInfo(PictureRahmenType.EllipseFrame, 1), false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the host and clip, then builds the frame by type. Most artwork types are skipped
        /// when ImageRahmenWidthIndex is 0, which leaves only the cleared state. RoundRectFrame,
        /// EllipseFrame and CurveRhombusFrame are built even at 0, giving an outline of thickness 0
        /// with the clip still applied. Types not listed build nothing but still refresh layout and
        /// effect.
        /// </summary>
        internal static void UpdateImageFrameStyle(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            picture.ClearStyleFrameHost();
            picture.ClearInnerClip();
            // 如果是无相框则直接返回
            if (imageRahmenInfo.PictureRahmenType == PictureRahmenType.None) return;

            switch (imageRahmenInfo.PictureRahmenType)
            {
                //直角隔线相框
                case PictureRahmenType.RectFrame:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetRectFrame(picture, imageRahmenInfo);
                    }
                    break;
                //圆+相框内交叉相框
                case PictureRahmenType.RoundRectFrame:
                    // Outline thickness is the width index times 10, so index 2 gives 20. The
                    // adjuster is attached to the geometry before it is used for both the clip and
                    // the outline.
                    var rect = new RectangleGeometry();
                    GeometryHelper.SetGeometryAdjuster(rect, new FixRoundRectangleGeometryAdjuster(0.14286));
                    UpdatePictureOutlineStyleWithClip(picture, new PictureOutlineDescription
                    {
                        OutlineBrush = Brushes.White,
                        OutlineGeometry = rect,
                        OutlineThickness = (imageRahmenInfo.ImageRahmenWidthIndex) * 10,
                        OutlineType = LineType.Sold
                    });
                    break;
                //椭圆+相框内交叉相框
                case PictureRahmenType.EllipseFrame:
                    // Same white outline, shadow and clip as the rounded rectangle, but with a
                    // plain EllipseGeometry and no adjuster.
                    Geometry circle = new EllipseGeometry();
                    UpdatePictureOutlineStyleWithClip(picture, new PictureOutlineDescription
                    {
                        OutlineBrush = Brushes.White,
                        OutlineGeometry = circle,
                        OutlineThickness = (imageRahmenInfo.ImageRahmenWidthIndex) * 10,
                        OutlineType = LineType.Sold
                    });
                    break;
                //curve+相框内交叉相框
                case PictureRahmenType.CurveRhombusFrame:
                    SetCurveRhombusFrame(picture, imageRahmenInfo);
                    break;
                //错位重叠轮廓相框类型
                case PictureRahmenType.RectOverlapFrame:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetRectOverlapFrame(picture, imageRahmenInfo);

                    }
                    break;
                //印章框类型
                case PictureRahmenType.StampPhotoFrame:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetStampPhotoFrame(picture, imageRahmenInfo);
                    }
                    break;

                case PictureRahmenType.FrameInnerShadowAround:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetFrameInnerShadowAround(picture, imageRahmenInfo);
                    }
                    break;
                case PictureRahmenType.FrameShadowBottom:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetFrameShadowBottom(picture, imageRahmenInfo);
                    }
                    break;
                case PictureRahmenType.FlowerPhotoFrame:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetFlowerPhotoFrame(picture, imageRahmenInfo);
                    }
                    break;
                case PictureRahmenType.ArrowPhotoFrame:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetArrowPhotoFrame(picture, imageRahmenInfo);
                    }
                    break;
                case PictureRahmenType.CrossPhotoFrame:
                    if (imageRahmenInfo.ImageRahmenWidthIndex != 0)
                    {
                        SetCrossPhotoFrame(picture, imageRahmenInfo);
                    }
                    break;
            }

            // Layout is refreshed before the effect is reapplied. The null-conditional calls cover
            // GetStyleFrameHost(false) returning no host and ElementEffect being null.
            picture.GetStyleFrameHost(false)?.UpdateLayout();

            picture.ElementEffect?.SetEffect();
        }

        /// <summary>
        /// Line frames replace any artwork because the host is removed first. A None type, or a
        /// thickness that Nearly.Equals treats as 0, returns with no outline at all.
        /// </summary>
        internal static void UpdateOutlineFrameStyle(Picture picture, LineRahmenInfo lineRahmenInfo)
        {
            picture.RemoveStyleFrameHost();

            if (lineRahmenInfo.PictureRahmenType == PictureRahmenType.None) return;

            if (Nearly.Equals(lineRahmenInfo.LineRahmenThickness, 0)) return;

            var lineType = LineType.Sold;
            // Frame types other than the three listed keep the solid default.
            switch (lineRahmenInfo.PictureRahmenType)
            {
                case PictureRahmenType.NormalFrame:
                    lineType = LineType.Sold;
                    break;
                case PictureRahmenType.DotDashFrame:
                    lineType = LineType.DashDot;
                    break;
                case PictureRahmenType.LongDashFrame:
                    lineType = LineType.LongDash;
                    break;
            }

            double outlineWidth = lineRahmenInfo.LineRahmenThickness;
            Geometry geometry = new RectangleGeometry();

            // The outline follows the clipping shape: an ellipse clip, as set by ImageClip or a
            // stored EllipseRegion, gets an ellipse outline. Every other shape, including Others,
            // gets a rectangle.
            if (picture.ClippingShape == ClippingShape.Ellipse)
            {
                geometry = new EllipseGeometry();
            }

            var outlineDescription = new PictureOutlineDescription
            {
                OutlineBrush = lineRahmenInfo.LineRahmenBrush,
                OutlineGeometry = geometry,
                OutlineThickness = outlineWidth,
                OutlineType = lineType
            };

            // Unlike the white-outline frames, this path applies no InnerClip and no drop shadow;
            // it only draws the outline into the host returned for true.
            PictureOutlineGenerator.UpdatePictureOutline(picture, outlineDescription, picture.GetStyleFrameHost(true));

            picture.GetStyleFrameHost(false)?.UpdateLayout();

            picture.ElementEffect?.SetEffect();
        }

        /// <summary>
        /// Shared by the white-outline frames. It puts a black shadow with no offset (ShadowDepth
        /// 0, blur 4, opacity 0.45) on the host. It then clips the picture to the outline geometry
        /// and draws the outline with that same geometry, so the image and the frame share one
        /// shape. The ! assumes GetStyleFrameHost(true) returns a host.
        /// </summary>
        private static void UpdatePictureOutlineStyleWithClip(Picture picture, PictureOutlineDescription description)
        {
            picture.GetStyleFrameHost(true)!.Effect = new System.Windows.Media.Effects.DropShadowEffect
            {
                Color = Colors.Black,
                BlurRadius = 4,
                Opacity = 0.45,
                ShadowDepth = 0
            };
            picture.InnerClip(description.OutlineGeometry);

            PictureOutlineGenerator.UpdatePictureOutline(picture, description, picture.GetStyleFrameHost(true));
        }

        /// <summary>
        /// Index 1 gives outlineWidth 10, an outer thickness of -28 and an inner thickness of 8,
        /// with -8 as the last value; index 2 gives 20, -38, 18 and -18. The first Thickness of 29
        /// does not change with the index.
        /// </summary>
        private static void SetRectFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            int outlineWidth = imageRahmenInfo.ImageRahmenWidthIndex * 10;
            int outWidth = -(18 + outlineWidth);
            int inWidth = outlineWidth - 2;
            PictureFrameStyleHelper.CreateNinePatchPictureFrame(
                picture,
                "Image.Picture.PictureFrame1",
                new Thickness(29),
                new Thickness(outWidth),
                new Thickness(inWidth),
                new Thickness(-inWidth));
        }

        private static void SetCurveRhombusFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            // TryFindResource returns null for a missing key, which triggers the built-in path
            // geometry. A resource of another type would make the cast throw. Only the fallback
            // has its FillRule set here, to Nonzero.
            var curveRhombus = (PathGeometry)Application.Current.TryFindResource("PictureFrame.CurveRhombus");

            if (curveRhombus == null)
            {
                curveRhombus = PathGeometry.CreateFromGeometry(Geometry.Parse("M71.99169921875,-2.19047069549561E-06L405,-2.19047069549561E-06 405,191.997497558594C405,231.759078979492,372.759948730469,264,333.00830078125,264L0,264 0,72.0025100708008C0,32.2409133911133,32.2400588989258,0,71.99169921875,-2.19047069549561E-06z"));
                curveRhombus.FillRule = FillRule.Nonzero;
            }

            UpdatePictureOutlineStyleWithClip(picture, new PictureOutlineDescription
            {
                OutlineBrush = Brushes.White,
                OutlineGeometry = curveRhombus,
                OutlineThickness = (imageRahmenInfo.ImageRahmenWidthIndex) * 10,
                OutlineType = LineType.Sold
            });
        }

        /// <summary>
        /// Width index 2 and 3 select their own resource key and thicknesses; any other value,
        /// including 1 or anything above 3, uses the key ending in 0310. The thicknesses are fixed
        /// per branch rather than computed from the index.
        /// </summary>
        private static void SetFrameInnerShadowAround(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            if (imageRahmenInfo.ImageRahmenWidthIndex == 2)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0320",
                    new Thickness(49),
                    new Thickness(-32),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else if (imageRahmenInfo.ImageRahmenWidthIndex == 3)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0330",
                    new Thickness(64),
                    new Thickness(-47),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0310",
                    new Thickness(39),
                    new Thickness(-27),
                    new Thickness(8),
                    new Thickness(-8));
            }
        }

        /// <summary>
        /// Same selection as SetFrameInnerShadowAround, but the first Thickness differs by side.
        /// The default branch also uses a thinner -22, 4, -4 set instead of -32 or -42 with 8 and
        /// -8.
        /// </summary>
        private static void SetFrameShadowBottom(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            if (imageRahmenInfo.ImageRahmenWidthIndex == 2)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0220",
                    new Thickness(61, 36, 61, 58),
                    new Thickness(-32),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else if (imageRahmenInfo.ImageRahmenWidthIndex == 3)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0230",
                    new Thickness(80, 58, 80, 58),
                    new Thickness(-42),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0210",
                    new Thickness(61, 30, 61, 58),
                    new Thickness(-22),
                    new Thickness(4),
                    new Thickness(-4));
            }
        }

        private static void SetStampPhotoFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            // Index 1 gives width 10 and an outer value of -24; index 3 gives 30 and -44. Four
            // separate edge resources are tiled instead of one nine-patch image, and no corner
            // Thickness is passed.
            int width = imageRahmenInfo.ImageRahmenWidthIndex * 10;
            int out_out_width = -(14 + width);
            PictureFrameStyleHelper.CreateTiledPictureFrame(picture, "Image.Picture.StampPhotoFrame0610Left", "Image.Picture.StampPhotoFrame0610Top", "Image.Picture.StampPhotoFrame0610Right", "Image.Picture.StampPhotoFrame0610Bottom",
                new Thickness(out_out_width),
                new Thickness(width),
                new Thickness(-width));
        }

        /// <summary>
        /// Same resource key and arithmetic as SetRectFrame, so index 2 gives 20, -38, 18 and -18.
        /// Only the frame helper that is called differs.
        /// </summary>
        private static void SetRectOverlapFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            int outlineWidth = imageRahmenInfo.ImageRahmenWidthIndex * 10;
            int outWidth = -(18 + outlineWidth);
            int inWidth = outlineWidth - 2;
            PictureFrameStyleHelper.CreateRectOverlapPictureFrame(
                picture,
                "Image.Picture.PictureFrame1",
                new Thickness(29),
                new Thickness(outWidth),
                new Thickness(inWidth),
                new Thickness(-inWidth));
        }

        /// <summary>
        /// The first Thickness stays at 61 for every index; only the outer value changes: -36 for
        /// index 2, -40 for index 3, and -26 for any other value.
        /// </summary>
        private static void SetFlowerPhotoFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            if (imageRahmenInfo.ImageRahmenWidthIndex == 2)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0720",
                    new Thickness(61),
                    new Thickness(-36),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else if (imageRahmenInfo.ImageRahmenWidthIndex == 3)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0730",
                    new Thickness(61),
                    new Thickness(-40),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0710",
                    new Thickness(61),
                    new Thickness(-26),
                    new Thickness(8),
                    new Thickness(-8));
            }
        }

        /// <summary>
        /// Same index pattern and outer values as the flower frame (-26, -36, -40), with a fixed
        /// first Thickness of 89.
        /// </summary>
        private static void SetArrowPhotoFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            if (imageRahmenInfo.ImageRahmenWidthIndex == 2)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0820",
                    new Thickness(89),
                    new Thickness(-36),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else if (imageRahmenInfo.ImageRahmenWidthIndex == 3)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0830",
                    new Thickness(89),
                    new Thickness(-40),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0810",
                    new Thickness(89),
                    new Thickness(-26),
                    new Thickness(8),
                    new Thickness(-8));
            }
        }

        /// <summary>
        /// Both the first Thickness and the outer value vary here: 61 and -50 for index 2, 74 and
        /// -65 for index 3, and 51 and -42 otherwise.
        /// </summary>
        private static void SetCrossPhotoFrame(Picture picture, ImageRahmenInfo imageRahmenInfo)
        {
            if (imageRahmenInfo.ImageRahmenWidthIndex == 2)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0920",
                    new Thickness(61),
                    new Thickness(-50),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else if (imageRahmenInfo.ImageRahmenWidthIndex == 3)
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0930",
                    new Thickness(74),
                    new Thickness(-65),
                    new Thickness(8),
                    new Thickness(-8));
            }
            else
            {
                PictureFrameStyleHelper.CreateNinePatchPictureFrame(picture, "Image.Picture.PictureFrame0910",
                    new Thickness(51),
                    new Thickness(-42),
                    new Thickness(8),
                    new Thickness(-8));
            }
        }

        /// <summary>
        /// Crop-to-shape replaces any frame: the host and clip are cleared first. The clip geometry
        /// is then built from the picture's current Width and Height, and the cover is drawn on the
        /// host returned for true. A later resize does not rebuild the geometry through this call.
        /// </summary>
        internal static void SetPictureCroppingWithShape(this Picture picture, PictureCropToShapeInfo cropToShapeInfo)
        {
            picture.ClearStyleFrameHost();
            picture.ClearInnerClip();

            picture.InnerCroppingWithShape(cropToShapeInfo.GetClipGeometry(new Size(picture.Width, picture.Height)));

            PictureCroppingShapeAdapter.UpdatePictureCropToShapeCover(cropToShapeInfo, picture.GetStyleFrameHost(true));
        }
    }
}
