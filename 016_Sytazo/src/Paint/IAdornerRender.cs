namespace Sytazo.Paint
{
    /// <summary>
    /// 表示 AdornerLayer 的渲染接口
    /// </summary>
    public interface IAdornerRender
    {
        /// <summary>
        /// 中断当前渲染
        /// </summary>
        void InterruptRender();
    }
}
