/*
 * Returns the drying draw visuals of a render info by delegating to its stroke visual list; the
 * render info must not be null.
 */
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Inks;
using System.Collections.Generic;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.Visual_
{
    internal static class InkRenderVisual
    {
        /// <summary>
        /// 获取笔迹渲染正在绘制中的DrawVisuals
        /// </summary>
        /// <param name="inkRender"></param>
        /// <returns></returns>
        public static List<DrawingVisual> GetInkRenderDryingDrawVisual([NotNull] Sytazo.Paint.Inks.DynamicRenderer.InkRenderInfo inkRender)
        {
            return inkRender.StrokeVisualList.GetDryingDrawVisual();
        }
    }
}
