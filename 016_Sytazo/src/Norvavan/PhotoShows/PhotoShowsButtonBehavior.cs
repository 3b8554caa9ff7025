namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 按钮类型（可随时更改）
    /// </summary>
    public enum PhotoShowsButtonBehavior
    {
        /// <summary>
        /// 普通按钮
        /// </summary>
        Button = 0,

        /// <summary>
        /// 单选按钮
        /// </summary>
        RadioButton = 1,

        /// <summary>
        /// 切换按钮
        /// </summary>
        ToggleButton = 2,
    }
}
