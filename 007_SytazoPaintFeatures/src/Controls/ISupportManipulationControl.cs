namespace Sytazo.Paint.Features.Controls
{
    /// <summary>
    /// 标记支持触摸操作的控件。
    /// </summary>
    public interface ISupportManipulationControl
    {
    }
}
