using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks.InkEffectModule
{
    /// <summary>
    /// 笔锋生成器
    /// </summary>
    public interface IPathEffectBuilder
    {
        /// <summary>
        /// 根据指定墨水，生成对应的 Path 几何图形集合
        /// </summary>
        /// <param name="inks">被添加笔锋效果的墨水集合</param>
        /// <param name="originMainPathBounds">生成前的 Path 的 Bounds 值</param>
        /// <returns></returns>
        (List<Path> Paths, Rect ActualBounds) Create(IEnumerable<Ink> inks, out Rect? originMainPathBounds);

        /// <summary>
        /// 获取之间偏移向量
        /// </summary>
        /// <returns></returns>
        Vector GetLocationOffset();

    }
}
