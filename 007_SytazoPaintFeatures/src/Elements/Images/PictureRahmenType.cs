/*
 * Picture frame kinds with explicit numbers: Empty is -1 and None is 0. The framed shapes run from
 * 1 to 11, and the stroke and crop variants start again at 100.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Images
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum PictureRahmenType
    {
        Empty = -1,
        None = 0,
        RectFrame = 1,
        RoundRectFrame = 2,
        EllipseFrame = 3,
        CurveRhombusFrame = 4,
        RectOverlapFrame = 5,
        StampPhotoFrame = 6,
        FlowerPhotoFrame = 7,
        ArrowPhotoFrame = 8,
        CrossPhotoFrame = 9,
        FrameInnerShadowAround = 10,
        FrameShadowBottom = 11,
        NormalFrame = 100,
        DotDashFrame = 101,
        LongDashFrame = 102,
        CropWithShape = 103
    }
}
