namespace Sytazo.Paint.Inks.Hardware.SmartPen
{
    /// <summary>
    /// 智能笔类型
    /// </summary>
    public enum SmartPenType
    {
        /// <summary>
        /// 未连接
        /// </summary>
        NotConnected,

        /// <summary>
        /// 未知
        /// </summary>
        Unkown,

        /// <summary>
        /// SP01笔
        /// </summary>
        SP01,

        /// <summary>
        /// SP05笔
        /// </summary>
        SP05,

        /// <summary>
        /// SP05A笔
        /// </summary>
        SP05A,

        /// <summary>
        /// SP06笔
        /// </summary>
        SP06,

        /// <summary>
        /// SP08笔
        /// </summary>
        SP08,
    }
}
