/*
 * Computes a thickness scale for a slide relative to Board.DefaultSlideSize: 1 for exactly the
 * default size, otherwise the larger of the width and height ratios.
 */
using Sytazo.Paint.Framework;

using System;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    ///     墨水粗细的工具类。
    /// </summary>
    public static class InkThicknessUtils
    {
        /// <summary>
        ///     获取墨水归一化时候的 缩放系数；
        /// </summary>
        /// <param name="slide"></param>
        /// <returns></returns>
        public static double GetInkThicknessScaleForNormalize(Slide slide)
        {
            double slideWidthDefault = Board.DefaultSlideSize.Width;
            double slideHeightDefault = Board.DefaultSlideSize.Height;
            if (slide.Width == slideWidthDefault && slide.Height == slideHeightDefault)
            {
                return 1;
            }

            #region 目前产品逻辑为4：3 画布 和默认宽高不同时笔锋的适配

            double slideScaleX = slide.Width / slideWidthDefault;
            double slideScaleY = slide.Height / slideHeightDefault;
            // The larger ratio wins; a slide twice the default width and of default height gives
            // 2.
            double scale = Math.Max(slideScaleX, slideScaleY);
            #endregion
            return scale;
        }
    }
}
