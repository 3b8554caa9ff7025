using System.Windows;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 作为辅助线矩形
    /// </summary>
    public interface IAlignmentBounds
    {
        /// <summary>
        /// 获取辅助线矩形
        /// </summary>
        Rect GetAlignmentBounds();
    }
}
