using System.Windows.Input;

namespace Sytazo.Paint.Inks.Hardware
{
    /// <summary>
    /// Values run 0 to 3 in declaration order.
    /// </summary>
    public enum InputDevice
    {
        /// <summary>
        /// 硬件笔A
        /// </summary>
        PenA,

        /// <summary>
        /// 硬件笔B
        /// </summary>
        PenB,

        /// <summary>
        /// 触控多指
        /// </summary>
        Touch,

        /// <summary>
        /// 未知
        /// </summary>
        Other
    }

    /// <summary>
    /// Unknown is 0, the default.
    /// </summary>
    public enum EMRMode
    {
        Unknown = 0,
        Pen = 1,
        Multitouch = 2
    }
}
