using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements
{
    /// <summary>
    /// 作为图元的根容器基类
    /// </summary>
    public interface IElementRoot
    {
        /// <summary>
        /// 获取图元的根容器
        /// </summary>
        UIElement Root { get; }
        
        /// <summary>
        /// 移除图形的根容器
        /// </summary>
        void RemoveRoot();
    
        /// <summary>
        /// 获取或设置图形的perfShow容器的Foreground
        /// </summary>
        Brush? Foreground { get; set; }

    }
}
