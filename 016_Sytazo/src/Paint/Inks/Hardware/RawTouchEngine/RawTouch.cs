using System.Windows;

namespace Sytazo.Paint.Inks.Hardware.RawTouchEngine
{
    /// <summary>
    /// 触摸框 SDK 报告的触摸数据
    /// </summary>
    public static class RawTouch
    {
        /// <summary>
        /// 屏幕坐标处的触摸接触面；没有触摸框 SDK 时为 null
        /// </summary>
        public static TouchArea GetTouchArea(Point screenPosition) => null;
    }
}
