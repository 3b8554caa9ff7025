using System.Windows;

namespace Sytazo.Paint.Inks.Hardware.RawTouchEngine
{
    /// <summary>
    /// 触摸框原始触摸数据的事件参数
    /// </summary>
    public class RawTouchEventArgs : RoutedEventArgs
    {
        public RawTouchEventArgs(TouchArea touchArea)
        {
            TouchArea = touchArea;
        }

        public TouchArea TouchArea { get; }
    }
}
