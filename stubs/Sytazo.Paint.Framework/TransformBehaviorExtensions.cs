// Stand-in for Sytazo.Paint.Framework.TransformBehaviorExtensions (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public static class TransformBehaviorExtensions
    {
        public static bool IsRotation(this TransformBehavior behavior) =>
            (behavior & (TransformBehavior.Rotate | TransformBehavior.RotateClockwise | TransformBehavior.RotateAnticlockwise | TransformBehavior.MoveRotation)) != 0;

        public static bool IsScaling(this TransformBehavior behavior) =>
            (behavior & (TransformBehavior.Scale | TransformBehavior.ScaleLeft | TransformBehavior.ScaleLeftTop | TransformBehavior.ScaleLeftBottom
                         | TransformBehavior.ScaleTop | TransformBehavior.ScaleBottom | TransformBehavior.ScaleRight | TransformBehavior.ScaleRightTop
                         | TransformBehavior.ScaleRightBottom | TransformBehavior.ScaleTopLeft | TransformBehavior.ScaleTopRight
                         | TransformBehavior.ScaleBottomLeft | TransformBehavior.ScaleBottomRight | TransformBehavior.ScaleWidth
                         | TransformBehavior.ScaleHeight | TransformBehavior.MoveScale | TransformBehavior.Sizable)) != 0;

        public static bool IsTranslation(this TransformBehavior behavior) =>
            (behavior & (TransformBehavior.Translate | TransformBehavior.Move | TransformBehavior.Drag | TransformBehavior.Offsetable)) != 0;
    }
}
