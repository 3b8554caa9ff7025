using System.Collections.Generic;
using System.Windows.Controls;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 选中范围支持功能菜单提供者
    /// </summary>
    public interface IBoardContextMenuProvider
    {
        /// <summary>
        /// 获取选中范围右键功能菜单
        /// </summary>
        /// <returns><see cref="T:System.Windows.Controls.ContextMenu" /> 选中范围菜单；如果没有任何菜单，则为 null</returns>
        ContextMenu? GetContextMenu();
        
        /// <summary>
        /// 获取指定图元进行右键功能菜单
        /// </summary>
        /// <param name="selectedElements">选中的图元</param>
        /// <returns><see cref="T:System.Windows.Controls.ContextMenu" /> 选中范围菜单；如果没有任何菜单，则为 null</returns>
        ContextMenu? GetContextMenu(IList<Element> selectedElements);
    }
}
