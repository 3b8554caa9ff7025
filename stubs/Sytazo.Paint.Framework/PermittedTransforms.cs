// Stand-in for Sytazo.Paint.Framework.PermittedTransforms (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    [Flags]
    public enum PermittedTransforms : long
    {
        None = 0,
        AxleRotating2DInPlane = 1L << 0,
        FastMove = 1L << 1,
        FastRotate = 1L << 2,
        FastScale = 1L << 3,
        Ignored_rotate_texture = 1L << 4,
        LockAspectRatio = 1L << 5,
        Move = 1L << 6,
        MoveOnlyWhenFollowing = 1L << 7,
        ProportionFlipping_Horizontal = 1L << 8,
        ProportionFlipping_Ultrahorizontal = 1L << 9,
        ProportionFlipping_Vertical = 1L << 10,
        RenderTransform = 1L << 11,
        Resize = 1L << 12,
        ResizeOnlyWhenFollowing = 1L << 13,
        Resize_Bottom = 1L << 14,
        Resize_Left = 1L << 15,
        Resize_Right = 1L << 16,
        Resize_Upper = 1L << 17,
        Resizing = 1L << 18,
        Rotate = 1L << 19,
        RotateDirect = 1L << 20,
        RotateOnlyWhenFollowing = 1L << 21,
        RotateTransformable = 1L << 22,
        Rotating = 1L << 23,
        RotatingIsotropically = 1L << 24,
        Rotation = 1L << 25,
        RotationFixedCenter = 1L << 26,
        Scale = 1L << 27,
        ScaleAlongAxes = 1L << 28,
        ScaleBothAxes = 1L << 29,
        ScaleCenters = 1L << 30,
        ScaleCorners = 1L << 31,
        ScalePreservingAspectRatio = 1L << 32,
        SizableAll = 1L << 33,
        Size = 1L << 34,
        SizeHeight = 1L << 35,
        Transformable = 1L << 36,
        Translating2D = 1L << 37,
        Translating2DInPlane = 1L << 38,
        FlipHorizontal = 1L << 39,
        All = -1L,
    }
}
