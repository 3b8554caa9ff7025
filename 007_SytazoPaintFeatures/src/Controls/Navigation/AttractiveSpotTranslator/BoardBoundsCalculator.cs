/*
 * Turns the visible area and a target rectangle into a new board ContentOffset. Each method maps
 * the board's own rect into current-slide coordinates, measures per edge how far the target lies
 * outside it, and picks one shift per axis. The shift is scaled by ContentScale and added to
 * ContentOffset, so callers receive an absolute offset, or default when the shift is within
 * tolerance. RecycleArea and GetCanScroll measure against the slide's bounds with all elements,
 * grown by a margin taken from Viewbox.BoardOffset.
 */
namespace Sytazo.Paint.Features.Controls.Navigation.AttractiveSpotTranslator
{
    using System;
    using System.Windows;
    using Sytazo.Paint.Framework;
    using Sytazo.Windows.Mathematics;

    /// <summary>
    /// 白板框计算器，计算画板可能的移动范围用于限定，也进行工具边界矫正等
    /// </summary>
    public class BoardBoundsCalculator
    {
        private readonly Board _board;

        /// <summary>
        /// 初始化 <see cref="BoardBoundsCalculator"/> 的新实例。
        /// </summary>
        /// <param name="board"></param>
        public BoardBoundsCalculator(Board board)
        {
            this._board = board;
        }

        /// <summary>
        /// 确定白板坐标系下的画板中一个物体完全在屏幕可见区域内的位移。
        /// </summary>
        internal Vector TranslateToBounds(Rect bounds)
        {
            // Positive value1/value2 means the target sticks out past the left/top edge; negative
            // value3/value4 means it sticks out past the right/bottom edge.
            Rect visibleBounds = this.VisibleBoundsInSlideCoordination;
            double value1 = visibleBounds.Left - bounds.Left;
            double value2 = visibleBounds.Top - bounds.Top;
            double value3 = visibleBounds.Right - bounds.Right;
            double value4 = visibleBounds.Bottom - bounds.Bottom;

            double x = 0;
            double y = 0;

            // XOR: an axis moves only when exactly one side overflows. With the view spanning
            // 0..100 and bounds spanning -20..50, value1 = 20 and value3 = 50, so x = 20. Overflow
            // on both sides, or on neither, leaves x at 0.
            if ((value1 > 0) ^ (value3 < 0))
            {
                x = value1 > 0 ? value1 : value3;
            }

            if ((value2 > 0) ^ (value4 < 0))
            {
                y = value2 > 0 ? value2 : value4;
            }

            // The shift is in slide units and becomes board units through ContentScale.
            Vector translate = new Vector(x, y) * this._board.ContentScale;

            if (Nearly.Equals(translate, default, 0.00001) is false)
            {
                translate = this._board.ContentOffset + translate;
                return translate;
            }

            return default;
        }

        /// <summary>
        /// 确定白板坐标系下的画板中一个物体完全在屏幕可见区域内的位移。
        /// </summary>
        /// <param name="caretBounds">如果trueBounds为Infinity,忽略该值</param>
        /// <param name="elementOffset">获取该元素是否在该Translate方向上可以进行偏移</param>
        public Vector TranslateToCaretBounds(Rect caretBounds,Vector elementOffset)
        {
            // 15 board units in slide units; at scale 2 the margin is 7.5.
            double caretMargin = 15 / this._board.ContentScale;

            Rect visibleBounds = this.VisibleBoundsInSlideCoordination;
            double marginLeft = caretMargin / 1;
            double marginTop = caretMargin / 1;
            // Right and bottom are negative, holding the caret a full margin plus another 15/scale
            // inside those edges.
            double marginRight = -(caretMargin * 1 + 15 / this._board.ContentScale);// 15为ColorStripe控件的宽度
            double marginBottom = -(caretMargin * 1 + 15 / this._board.ContentScale);// 15为ColorStripe控件的宽度
            double value1 = visibleBounds.Left - caretBounds.Left + marginLeft;
            double value2 = visibleBounds.Top - caretBounds.Top + marginTop;
            double value3 = visibleBounds.Right - caretBounds.Right + marginRight;
            double value4 = visibleBounds.Bottom - caretBounds.Bottom + marginBottom;

            double x = 0;
            double y = 0;

            if ((value1 > 0) ^ (value3 < 0))
            {
                x = value1 > 0 ? value1 : value3;
            }

            if ((value2 > 0) ^ (value4 < 0))
            {
                y = value2 > 0 ? value2 : value4;
            }
            // If the caret already sits within the margins, the result is (0,0) when elementOffset
            // has a positive component; otherwise it is ContentOffset with a tiny nudge, which
            // differs from the current offset.
            if (Nearly.Equals(x, 0, 0.00001) && Nearly.Equals(y, 0, 0.00001))
            {
                if (elementOffset.Y>0||elementOffset.X>0)
                {
                    return new Vector(0,0);
                }
                else
                {
                    return _board.ContentOffset+new Vector(0.0001,0.0001);
                    //为什么加0.0001?使Viewbox每次响应转变
                }
            }

            Vector translate = new Vector(x, y) ;

            if (Nearly.Equals(translate, default, 0.00001) is false)
            {
                translate = this._board.ContentOffset + translate * this._board.ContentScale;
                return translate;
            }

            Rect trueBounds = this._board.CurrentSlide.GetVisibleBoundsWithAllElements();

            // Half of BoardOffset in slide units, added on every side of the content bounds.
            Vector moveMargin = this._board.Viewbox.BoardOffset / this._board.ContentScale / 2;
            trueBounds = trueBounds.Expand(moveMargin.X, moveMargin.Y, moveMargin.X, moveMargin.Y);

            // The visible width shrinks by x and is clamped at zero.
            if (x > visibleBounds.Width)
            {
                visibleBounds.Width = 0; 
            }
            else
            {
                visibleBounds.Width-=x;
            }

            if (y > visibleBounds.Height)
            {
                visibleBounds.Height = 0;
            }
            else
            {
                visibleBounds.Height -= y;
            }

            double move_X;
            double move_Y;

            // When the view is wider than the content, x drops by the surplus; otherwise it gets
            // an edge correction.
            if (visibleBounds.Width>trueBounds.Width)
            {
                double move_Sur = visibleBounds.Width - trueBounds.Width;
                x -= move_Sur;
            }
            else
            {
                double moveWidth = 0;
                value1 = visibleBounds.Left - trueBounds.Left;
                value3 = visibleBounds.Right - trueBounds.Right;
                // Both edges within 2 slide units count as aligned, and no correction is added.
                if (Nearly.Equals(value1, 0, 2) && Nearly.Equals(value3, 0, 2))
                {
                    //对齐
                }
                else if ((value1 > 0) ^ (value3 < 0))
                {
                    // Unlike TranslateToBounds, this takes the opposite edge's gap: value3 when
                    // the left side overflows.
                    moveWidth = value1 > 0 ? value3 : value1;
                }

                x += moveWidth;
            }

            if (visibleBounds.Height>trueBounds.Height)
            {
                double moveSurY = visibleBounds.Height - trueBounds.Height;
                y -= moveSurY;
            }
            else
            {
                double moveHeight = 0;
                value2 = visibleBounds.Top - trueBounds.Top;
                value4 = visibleBounds.Bottom - trueBounds.Bottom;
                if (Nearly.Equals(value2, 0, 2) && Nearly.Equals(value4, 0, 2))
                {
                    //对齐
                }
                else if ((value2 > 0) ^ (value4 < 0))
                {
                    moveHeight = value2 > 0 ? value4 : value2;
                }
                y += moveHeight;
            }

            // x is cleared first, so if both shifts are nonzero and elementOffset is zero on both
            // axes, x becomes 0 and the check below then keeps y.
            if (!Nearly.Equals(y, 0, 0.00001) && Nearly.Equals(elementOffset.X, 0, 0.00001))
            {
                x = 0;
            }
            if (!Nearly.Equals(x, 0, 0.00001) && Nearly.Equals(elementOffset.Y, 0, 0.00001))
            {
                y = 0;
            }

            move_X = x;
            move_Y = y;

            Vector rtranslate = new Vector(move_X, move_Y);

            if (Nearly.Equals(rtranslate, default, 0.00001) is false)
            {
                rtranslate = this._board.ContentOffset + rtranslate * this._board.ContentScale;
                return rtranslate;
            }

            return default;
        }

        /// <summary>
        /// 确定白板坐标系下的画板中一个物体完全在屏幕可见区域内的位移。
        /// </summary>
        public Vector TranslateToAttractiveSpotBounds(Rect bounds)
        {
            // Same edge test as TranslateToBounds, but with a 15/scale margin on every side.
            Rect visibleBounds = this.VisibleBoundsInSlideCoordination;
            double caretMargin = 15 / this._board.ContentScale;
            double marginLeft = caretMargin;
            double marginTop = caretMargin;
            double marginRight = -caretMargin;
            double marginBottom = -caretMargin;
            double value1 = visibleBounds.Left - bounds.Left + marginLeft;
            double value2 = visibleBounds.Top - bounds.Top + marginTop;
            double value3 = visibleBounds.Right - bounds.Right + marginRight;
            double value4 = visibleBounds.Bottom - bounds.Bottom + marginBottom;

            double x = 0;
            double y = 0;

            if ((value1 > 0) ^ (value3 < 0))
            {
                x = value1 > 0 ? value1 : value3;
            }

            if ((value2 > 0) ^ (value4 < 0))
            {
                y = value2 > 0 ? value2 : value4;
            }

            // 表达式树箭头指向的内容比较大，并且输入不方便所以放在这里判断，不放到表达式树的计算方法中
            if (bounds.Width > visibleBounds.Width)
            {
                x = 0;
            }

            if (bounds.Height > visibleBounds.Height)
            {
                y = 0;
            }

            // The target already fits within the margins, so no move is made.
            if (Nearly.Equals(x, 0, 0.00001) && Nearly.Equals(y, 0, 0.00001))
            {
                return default;

            }

            Vector translate = new Vector(x, y);

            if (Nearly.Equals(translate, default, 0.00001) is false)
            {
                // Scaled to board units and returned as an absolute offset.
                translate = this._board.ContentOffset + translate * this._board.ContentScale;
                return translate;
            }

            return default;
        }

        /// <summary>
        /// 回收区域的偏移
        /// </summary>
        /// <returns></returns>
        internal Vector RecycleArea()
        {
            // Without a Viewbox there is no margin to compute, so no move is made.
            if (this._board.Viewbox is null )
            {
                return default;
            }

            Rect visibleBounds = this.VisibleBoundsInSlideCoordination;
            Rect trueBounds = this._board.CurrentSlide.GetVisibleBoundsWithAllElements();

            // trueBounds实际看到的范围大于有效回收范围
            Vector moveMargin = this._board.Viewbox.BoardOffset / this._board.ContentScale / 2;
            // The content bounds grow by half of BoardOffset on every side before comparison.
            trueBounds = trueBounds.Expand(moveMargin.X, moveMargin.Y, moveMargin.X, moveMargin.Y);

            double moveWidth = 0;
            double moveHeight = 0;
            // Narrower content is centred: with the view at 0..1000 and content at 100..500,
            // moveWidth = 0 + 300 - 100 = 200, putting the content at 300..700 with 300 on each
            // side.
            if (visibleBounds.Width > trueBounds.Width)
            {
                moveWidth = visibleBounds.Left + (visibleBounds.Width - trueBounds.Width) / 2 - trueBounds.Left;
            }
            else
            {
                // Wider content gets one edge pulled to the view when only one side has a gap.
                double value1 = visibleBounds.Left - trueBounds.Left;
                double value3 = visibleBounds.Right - trueBounds.Right;
                if (Nearly.Equals(value1, 0, 2) && Nearly.Equals(value3, 0, 2))
                {
                    //对齐
                }
                else if ((value1 > 0) ^ (value3 < 0))
                {
                    // With the view at 0..1000 and content at 200..1500, value1 = -200 and value3
                    // = -500, so moveWidth = -200 and the content's left edge lands on the view's
                    // left edge.
                    moveWidth = value1 > 0 ? value3 : value1;
                }
            }

            if (visibleBounds.Height > trueBounds.Height)
            {
                moveHeight = visibleBounds.Top + (visibleBounds.Height - trueBounds.Height) / 2 - trueBounds.Top;
            }
            else
            {
                double value2 = visibleBounds.Top - trueBounds.Top;
                double value4 = visibleBounds.Bottom - trueBounds.Bottom;
                if (Nearly.Equals(value2, 0, 2) && Nearly.Equals(value4, 0, 2))
                {
                    //对齐
                }
                else if ((value2 > 0) ^ (value4 < 0))
                {
                    moveHeight = value2 > 0 ? value4 : value2;
                }
            }

            // The tolerance of 2 below applies to the already scaled vector, so it is in board
            // units.
            Vector rtranslate = new Vector(moveWidth, moveHeight) * this._board.ContentScale;
        
            //最后一个参数：容差
            if (Nearly.Equals(rtranslate, default, 2) is false)
            {
                rtranslate = this._board.ContentOffset + rtranslate;
                return rtranslate;
            }

            return default;
        }

        /// <summary>
        /// Slide坐标系下的当前可见区域。
        /// </summary>
        private Rect VisibleBoundsInSlideCoordination
        {
            get
            {
                // Only two corners are mapped through TranslatePoint, so the result is the
                // axis-aligned rect between them.
                var rect = new Rect(0, 0, this._board.ActualWidth, this._board.ActualHeight);
                Slide currentSlide = this._board.CurrentSlide;
                Point curentSlideTopLeft = this._board.TranslatePoint(rect.TopLeft, currentSlide);
                Point curentSlideBottomRight = this._board.TranslatePoint(rect.BottomRight, currentSlide);
                return new Rect(curentSlideTopLeft, curentSlideBottomRight);
            }
        }


        /// <summary>
        /// 取在视野区域可滚动的空间
        /// </summary>
        public Thickness GetCanScroll()
        {
            // Uses the full BoardOffset as margin, where RecycleArea uses half.
            Rect visibleBounds = this.VisibleBoundsInSlideCoordination;
            Rect trueBounds = this._board.CurrentSlide.GetVisibleBoundsWithAllElements();

            // trueBounds实际看到的范围大于有效回收范围
            Vector moveMargin = this._board.Viewbox.BoardOffset / this._board.ContentScale;
            trueBounds = trueBounds.Expand(moveMargin.X, moveMargin.Y, moveMargin.X, moveMargin.Y);

            double left = visibleBounds.Left - trueBounds.Left;
            double top = visibleBounds.Top - trueBounds.Top;
            double right = visibleBounds.Right - trueBounds.Right;
            double bottom = visibleBounds.Bottom - trueBounds.Bottom;

            // An axis where the content is smaller than the view reports no scroll room.
            if (trueBounds.Width < visibleBounds.Width)
            {
                left = 0;
                right = 0;
            }

            if (trueBounds.Height < visibleBounds.Height)
            {
                top = 0;
                bottom = 0;
            }

            double scale = this._board.ContentScale;
            left = scale * (Nearly.Equals(left, 0, 2) ? 0 : left);
            top = scale * (Nearly.Equals(top, 0, 2) ? 0 : top);
            right = scale * (Nearly.Equals(right, 0, 2) ? 0 : right);
            bottom = scale * (Nearly.Equals(bottom, 0, 2) ? 0 : bottom);

            // Right and bottom are negated, so every side is positive when content extends past
            // that edge of the view, in board units.
            return new Thickness(left, top, -right, -bottom);
        }
    }
}
