/*
 * Preset picture styles numbered explicitly from 0 to 13. Reordering the members keeps their
 * values, but changing a number changes which member any cast or persisted integer maps to.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Images
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum PicturePresetStyleType
    {
        CroppingWithShape = 0,
        Empty = 1,
        None = 2,
        ShadowAround = 3,
        Reflection = 4,
        FrameShadowAround = 5,
        FrameShadowBottom = 6,
        FrameInnerShadowAround = 7,
        CurveRhombusFrame = 8,
        RoundRectFrame = 9,
        EllipseFrame = 10,
        EmptyPicture = 11,
        EmptyPressMirror = 12,
        EmptyPressMirrorRound = 13
    }
}
