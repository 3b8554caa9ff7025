using System.Windows;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 图元的宽高比
    /// </summary>
    public interface IAlignmentSelfAspectRatio
    {
        /// <summary>
        /// 设置或获取图元的宽高比
        /// </summary>
        Size? SelfAspectRatio { get; }
    }
}
