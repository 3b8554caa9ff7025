/*
 * Computes how far to scroll so that a content rectangle lands inside a visible rectangle, working
 * on each axis separately and returning the needed shift negated.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Controls.Navigation
{
    public class ScrollViewerBoundsCalculator
    {
        /// <summary>
        /// 计算出需要偏移的坐标，使子内容尽可能地在可见区域内
        /// </summary>
        /// <param name="visibleBounds">可见区域</param>
        /// <param name="bounds">内容的边界</param>
        public Vector TranslateToAttractiveSpotBounds(Rect visibleBounds, Rect bounds)
        {
            double transformX = 0;
            double transformY = 0;

            var diffLeft =
                visibleBounds.X // 可见边界的顶点 X 坐标（这个先不算转化，取可见边界的坐标）
                - bounds.X; // 元素边界的顶点 X 坐标（装换后的元素边界的顶点 X 坐标）

            // Left overflow wins over right: the right edge is checked only when the spot starts
            // at or right of the visible left edge. Example: visible (0,0,100,100) and spot
            // (120,10,10,10) give diffLeft -120 and diffRight 100-130 = -30, so X becomes -30 and
            // the returned X is 30.
            if (diffLeft > 0) // 元素往右偏移
            {
                transformX = diffLeft;
            }
            else
            {
                var diffRight =
                    visibleBounds.Right // 可见边界的右边 X 坐标（和上面一样，先不算转化）
                    - bounds.Right; // 元素边界的右边 X 坐标

                if (diffRight < 0) // 元素往左偏移
                {
                    transformX = diffRight;
                }
            }

            var diffTop =
                visibleBounds.Top // 可见边界的顶部 Y 坐标
                - bounds.Top; // 元素边界的顶部 Y 坐标

            // The same rule applies vertically. The example spot has diffTop -10 and diffBottom
            // 80, so Y stays 0 and the result is (30,0).
            if (diffTop > 0)
            {
                transformY = diffTop;
            }
            else
            {
                var diffBottom =
                    visibleBounds.Bottom // 可见边界的底部 Y 坐标
                    - bounds.Bottom; // 元素边界的底部 Y 坐标

                if (diffBottom < 0)
                {
                    transformY = diffBottom;
                }
            }

            // 左右方向
            if (bounds.Width >= visibleBounds.Width)
            {
                // When the spot is at least as wide as the view, the earlier X is dropped and
                // stays 0 while the spot overlaps the view horizontally. Only a spot lying wholly
                // right of the view's right edge, or wholly left of its left edge, produces an X
                // shift.
                transformX = 0;

                var wideDiffLeft =
                    bounds.Left // 不转化的滚动后的元素的左边
                    - visibleBounds.Right; // 转化后的可见区域的右边
                if (wideDiffLeft > 0)
                {
                    transformX = wideDiffLeft
                                 + visibleBounds.Width; // 转化后的
                }

                var diffRight =
                    bounds.Right // 不转化的滚动后的元素的右边
                    - visibleBounds.Left; // 转化后的可见区域的左边
                if (diffRight < 0)
                {
                    transformX = diffRight - visibleBounds.Width;
                }
            }

            // 上下方向
            if (bounds.Height >= visibleBounds.Height)
            {
                // The same treatment applies vertically to a spot at least as tall as the view.
                transformY = 0;

                var diffBottom =
                    bounds.Bottom // 不转化的滚动后的元素的底部
                    - visibleBounds.Top; // 转化后的可见区域的顶部
                if (diffBottom < 0)
                {
                    transformY = diffBottom - visibleBounds.Height;
                }

                var tallDiffTop =
                    bounds.Top // 不转化的滚动后的元素的顶部
                    - visibleBounds.Bottom; // 转化后的可见区域的底部
                if (tallDiffTop > 0)
                {
                    transformY = tallDiffTop + visibleBounds.Height;
                }
            }

            return new Vector(transformX * -1, transformY * -1);
        }
    }
}
