using System.Windows;

namespace Sytazo.Paint.Inks.Hardware.RawTouchEngine
{
    /// <summary>
    /// 触摸点的位置和接触面大小
    /// </summary>
    public class TouchArea
    {
        public Point Position { get; set; }

        public Size Size { get; set; }
    }
}
