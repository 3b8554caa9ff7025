namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// The rounded rectangle is 0 and so the default shape.
    /// </summary>
    public enum HighPrecisionEraserInkHandlerType
    {
        /// <summary>
        /// 带圆角的矩形橡皮擦
        /// </summary>
        CornerRadiusRectangleEraser,

        /// <summary>
        /// 圆形橡皮擦
        /// </summary>
        CircleEraser
    }
}
