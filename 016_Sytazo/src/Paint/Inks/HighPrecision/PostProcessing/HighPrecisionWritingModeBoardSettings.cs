using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks.PointToGeometry;

namespace Sytazo.Paint.Inks.HighPrecision.PostProcessing
{
    /// <summary>
    /// 高精笔书写的白板设置
    /// </summary>
    public class HighPrecisionWritingModeBoardSettings : BoardSettings
    {
        /// <summary>
        /// 是否记录每一笔的点的细节
        /// </summary>
        public bool NeedCollectStrokeDetails { get; set; }

        /// <summary>
        /// 笔迹渲染设置；null 时用高精笔默认渲染
        /// </summary>
        public InkStrokeRenderSettings? InkStrokeRenderSettings { get; set; }
    }
}
