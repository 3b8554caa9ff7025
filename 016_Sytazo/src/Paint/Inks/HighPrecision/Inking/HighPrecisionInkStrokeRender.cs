using Sytazo.Paint.Inks.PointToGeometry;

namespace Sytazo.Paint.Inks.HighPrecision.Inking
{
    /// <summary>
    /// 高精笔共用的笔迹渲染器
    /// </summary>
    public static class HighPrecisionInkStrokeRender
    {
        public static InkStrokeRender Instance { get; } = new InkStrokeRender(new InkStrokeRenderSettings
        {
            PressureFactorToScaleConverter = new HighPrecisionPressureFactorToScaleConverter(),
        });
    }
}
