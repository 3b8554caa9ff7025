/*
 * Describes the gap between two facing edges for spacing alignment. The four points are read per
 * orientation: horizontal expects left-top, left-bottom, right-top, right-bottom, and vertical
 * expects top-left, top-right, bottom-left, bottom-right. From these it derives Left, Right, Top
 * and Bottom, keeping only the range where both edges overlap across the gap. Center is the
 * midpoint of that range, and AlignmentSpacingPresenter draws the gap through it.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    [AlignmentPresenter(typeof(AlignmentSpacingPresenter))]
    public sealed class AlignmentSpacing : AlignmentData
    {
        public AlignmentSpacing(Orientation orientation, IntegerPrecisePoint point1, IntegerPrecisePoint point2, IntegerPrecisePoint point3, IntegerPrecisePoint point4)
        {
            this.Orientation = orientation;

            // Any other Orientation value leaves every property at its default.
            switch (orientation)
            {
                case Orientation.Horizontal:
                    this.TopLeft = point1;
                    this.BottomLeft = point2;
                    this.TopRight = point3;
                    this.BottomRight = point4;

                    // Left and Right come from the X of the two edges. Top is the larger of the
                    // two top Ys and Bottom the smaller of the two bottoms, so only the shared
                    // range remains. For example, tops 10 and 20 with bottoms 50 and 40 give Top
                    // 20 and Bottom 40.
                    this.Left = point1.GetX();
                    this.Right = point3.GetX();
                    this.Top = IntegerPreciseMath.Max(point1.GetY(), point3.GetY());
                    this.Bottom = IntegerPreciseMath.Min(point2.GetY(), point4.GetY());

                    // Integer division truncates: Left 10 and Right 25 give a Center X of 17.
                    // Point1's Scale is reused for the new point.
                    this.Center = new IntegerPrecisePoint(((int)this.Left + (int)this.Right) / 2, ((int)this.Top + (int)this.Bottom) / 2, point1.Scale);

                    break;

                case Orientation.Vertical:
                    this.TopLeft = point1;
                    this.TopRight = point2;
                    this.BottomLeft = point3;
                    this.BottomRight = point4;

                    // Same idea with the axes swapped. Left is the larger X of the two left points
                    // and Right the smaller X of the two right points, while Top and Bottom come
                    // from the edges' Y.
                    this.Left = IntegerPreciseMath.Max(point1.GetX(), point3.GetX());
                    this.Right = IntegerPreciseMath.Min(point2.GetX(), point4.GetX());
                    this.Top = point1.GetY();
                    this.Bottom = point3.GetY();

                    this.Center = new IntegerPrecisePoint(((int)this.Left + (int)this.Right) / 2, ((int)this.Top + (int)this.Bottom) / 2, point1.Scale);

                    break;
            }
        }

        public IntegerPrecisePoint TopLeft
        {
            get;
            private set;
        }

        public IntegerPrecisePoint TopRight
        {
            get;
            private set;
        }

        public IntegerPrecisePoint BottomLeft
        {
            get;
            private set;
        }

        public IntegerPrecisePoint BottomRight
        {
            get;
            private set;
        }

        public IntegerPreciseDouble Left
        {
            get;
        }

        public IntegerPreciseDouble Top
        {
            get;
        }

        public IntegerPreciseDouble Right
        {
            get;
        }

        public IntegerPreciseDouble Bottom
        {
            get;
        }

        /// <summary>
        /// The presenter reads only the Center coordinate across the gap's axis.
        /// </summary>
        public IntegerPrecisePoint Center
        {
            get;
            private set;
        }

        /// <summary>
        /// 间距对齐线的方向。如果对齐线是垂直方向，坐标表示的是水平坐标；如果对齐线是水平方向，坐标表示的是垂直坐标。
        /// </summary>
        public Orientation Orientation { get; }
    }
}
