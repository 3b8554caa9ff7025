namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 墨水类型
    /// </summary>
    public enum InkType
    {
        /// <summary>
        /// 正常书写笔迹
        /// </summary>
        Pen,

        /// <summary>
        /// 图片
        /// </summary>
        Image,

        /// <summary>
        /// 万里长城
        /// </summary>
        Greatwall,

        /// <summary>
        /// 铁路
        /// </summary>
        Railway,

        /// <summary>
        /// 河流
        /// </summary>
        River,

        /// <summary>
        /// 其它
        /// </summary>
        Others
    }
}
