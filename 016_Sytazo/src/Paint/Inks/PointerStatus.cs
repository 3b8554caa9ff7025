namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// Starts at 1, so default(PointerStatus) is unnamed.
    /// </summary>
    internal enum PointerStatus
    {
        /// <summary>
        /// 按下
        /// </summary>
        PointerStatusDown = 1,

        /// <summary>
        /// 移动
        /// </summary>
        PointerStatusMove = 2,

        /// <summary>
        /// 松开
        /// </summary>
        PointerStatusUp = 3
    }
}
