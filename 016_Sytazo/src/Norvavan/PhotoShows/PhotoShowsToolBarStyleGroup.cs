namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// “技术示教演示”工具栏界面风格所属组
    /// </summary>
    public enum PhotoShowsToolBarStyleGroup
    {
        /// <summary>
        /// 经典框形
        /// </summary>
        Classic = 0,

        /// <summary>
        /// 融合
        /// </summary>
        Simple = 1,
    }
}
