/*
 * Walks up the visual tree from a node's parent and returns the first ancestor that is a T, which
 * may be an interface type. The starting node is skipped, and null is returned once the root is
 * passed.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features
{
    internal static class VisualTreeExtensions
    {
        /// <summary>
        /// 在可视化树上搜索 this 父元素，直到第一个指定类型的父元素。它会跳过当前的元素（Source），即使它是指定类型。
        /// </summary>
        internal static T FindVisualAncestorByInterface<T>([NotNull] this DependencyObject source) where T : class
        {
            // null 在接口检查会抛出一个稍微复杂的异常
            if (source == null)
                // 所以先检查一遍 null
                throw new System.ArgumentNullException("source");

            var getParent = (System.Func<DependencyObject, DependencyObject>)VisualTreeHelper.GetParent;
            // VisualTreeHelper.GetParent throws InvalidOperationException for a node that is
            // neither a Visual nor a Visual3D.
            DependencyObject parent = getParent(source);

            while (parent != null)
            {
                if (parent is T)
                {
                    return parent as T;
                }
                parent = getParent(parent);
            }

            return null;
        }
    }
}
