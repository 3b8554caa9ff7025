namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 处理画布上的输入。
    /// </summary>
    public static class PaintInputManager
    {
        /// <summary>
        /// 获取或设置是否禁止将触摸或数位笔输入提升为鼠标输入。
        /// </summary>
        public static bool SuspendMousePromotion { get; set; }
    }
}
