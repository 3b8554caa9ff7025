/*
 * Keeps one pending spot rectangle, set from outside, and on OnChanged asks
 * ScrollViewerBoundsCalculator for the offset that brings it into the control's VisibleBounds. It
 * then scrolls by that offset only when the offset is not nearly zero.
 */
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    internal class AttractiveScrollViewerSpotChangedTranslator
    {
        public Rect? SpotBounds { get; set; }

        /// <summary>
        /// 构造一个吸附点自动平移变换类
        /// </summary>
        /// <param name="scrollTranslator">需要吸附的滚动条</param>
        /// <param name="calculator">吸附点范围计算类</param>
        public AttractiveScrollViewerSpotChangedTranslator([NotNull] IScrollTranslatorControl scrollTranslator,
            [NotNull] ScrollViewerBoundsCalculator calculator) =>
            (ScrollTranslator, Calculator) = (scrollTranslator, calculator);

        public IScrollTranslatorControl ScrollTranslator { get; set; }
        public ScrollViewerBoundsCalculator Calculator { get; }

        public void OnChanged()
        {
            if (SpotBounds == null) return;

            var spotBounds = (Rect)SpotBounds;
            // Clearing the spot before the work lets each stored spot act once; a second OnChanged
            // without a new SpotBounds returns at the null check.
            SpotBounds = null;
            var offset = Calculator.TranslateToAttractiveSpotBounds(ScrollTranslator.VisibleBounds, spotBounds);

            if (!Sytazo.Windows.Mathematics.Nearly.Equals(offset, default))
            {
                ScrollTranslator.Translate(offset);
            }
        }
    }
}
