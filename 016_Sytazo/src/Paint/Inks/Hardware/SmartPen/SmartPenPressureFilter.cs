using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks.Hardware.SmartPen
{
    /// <summary>
    /// 智能笔的压感：未连接智能笔时不改变输入
    /// </summary>
    public class SmartPenPressureFilter : Filter
    {
        /// <summary>
        /// 当前连接的智能笔
        /// </summary>
        public SmartPenType SmartPenType { get; set; } = SmartPenType.NotConnected;
    }
}
