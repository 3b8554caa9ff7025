/*
 * Represents a horizontal or vertical alignment line. PointMin and PointMax are sorted along the
 * axis, and Position holds the coordinate shared by both. Lines grow in place: Union widens the
 * span to cover a point or another line, and Merge is the AlignmentData hook that applies it to
 * lines and points. Invalid input throws only when DebuggingProperties.IsDebug is set; otherwise
 * the constructor and Union carry on with fallback results. AlignmentLinePresenter draws the line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System.Diagnostics;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示一条对齐线。
    /// </summary>
    [AlignmentPresenter(typeof(AlignmentLinePresenter))]
    [DebuggerDisplay("AlignmentLine: Min={PointMin,nq}, Max={PointMax,nq}")]
    public sealed class AlignmentLine : AlignmentData, IComparable<AlignmentLine>
    {
        public AlignmentLine(Point point1, Point point2)
            : this(AlignerBase.PreciseFactory.Convert(point1), AlignerBase.PreciseFactory.Convert(point2))
        {

        }

        public AlignmentLine(IntegerPrecisePoint point1, IntegerPrecisePoint point2)
        {
            // Outside debug, a diagonal pair is not rejected here and reaches the fallback at the
            // end of the constructor.
            if (point1.X != point2.X && point1.Y != point2.Y)
            {
                DebugThrow(new ArgumentException($"对齐线的两个点必须在同一水平线或垂直线上。point1:({point1}), point2:({point2})"));
            }

            // Outside debug, equal points take the horizontal branch and give a zero-length line.
            if (point1 == point2)
            {
                DebugThrow(new ArgumentException("不能使用两个相同的点创建对齐线，是否出现元素宽或高等于零的情况？"));
            }

            // A shared Y gives a horizontal line. Example: (30,5) and (10,5) give PointMin (10,5),
            // PointMax (30,5) and Position 5.
            if (point1.Y == point2.Y)
            {
                this.PointMin = point1.X < point2.X ? point1 : point2;
                this.PointMax = point1.X < point2.X ? point2 : point1;
                this.Orientation = Orientation.Horizontal;
                this.Position = point1.GetY();

                return;
            }
            else if (point1.X == point2.X)
            {
                this.PointMin = point1.Y < point2.Y ? point1 : point2;
                this.PointMax = point1.Y < point2.Y ? point2 : point1;
                this.Orientation = Orientation.Vertical;
                this.Position = point1.GetX();

                return;
            }

            // This fallback handles a diagonal pair. It collapses both ends to point1, picks the
            // orientation with the larger delta and takes Position from X. Example: (0,0) and
            // (3,10) have a Y delta of 10 against 3, so the line is Vertical at Position 0.
            this.PointMin = point1;
            this.PointMax = point1;
            this.Orientation = Math.Abs(point1.Y - point2.Y) > Math.Abs(point1.X - point2.X) ? Orientation.Vertical : Orientation.Horizontal;
            this.Position = point1.GetX();
        }

        /// <summary>
        /// 对齐线最小的坐标点。如果是垂直对齐线，表示的是上面的坐标点；如果是水平对齐线，表示的是左边的坐标点。
        /// </summary>
        public IntegerPrecisePoint PointMin { get; private set; }

        /// <summary>
        /// 对齐线最大的坐标点。如果是垂直对齐线，表示的是下面的坐标点；如果是水平对齐线，表示的是右边的坐标点。
        /// </summary>
        public IntegerPrecisePoint PointMax { get; private set; }

        /// <summary>
        /// 对齐线的方向。
        /// </summary>
        public Orientation Orientation { get; }

        /// <summary>
        /// 对齐线法向上的坐标。如果对齐线是垂直方向，坐标表示的是水平坐标；如果对齐线是水平方向，坐标表示的是垂直坐标。
        /// </summary>
        public IntegerPreciseDouble Position { get; }

        /// <summary>
        /// Widens the line along its axis to include point, which must sit at Position. Example: a
        /// horizontal line at Y 5 spanning X 10..30, given (40,5), becomes 10..40. A point at any
        /// other position throws in debug and is ignored otherwise.
        /// </summary>
        public void Union(IntegerPrecisePoint point)
        {
            // Position is cast to int so it can be compared with the point's integer coordinate
            // and reused to rebuild both ends.
            var position = (int)this.Position;
            int min, max;

            if (this.Orientation == Orientation.Horizontal)
            {
                if (position != point.Y)
                {
                    DebugThrow(new ArgumentException("合并的对齐线和点必须近似在同一水平位置。"));

                    return;
                }

                min = Math.Min(this.PointMin.X, point.X);
                max = Math.Max(this.PointMax.X, point.X);

                // Both ends are rebuilt at Position with PointMax's Scale, so the line stays
                // exactly on its axis.
                this.PointMin = new IntegerPrecisePoint(min, position, this.PointMax.Scale);
                this.PointMax = new IntegerPrecisePoint(max, position, this.PointMax.Scale);
            }
            else
            {
                if (position != point.X)
                {
                    DebugThrow(new ArgumentException("合并的对齐线和点必须近似在同一垂直位置。"));

                    return;
                }

                min = Math.Min(point.Y, this.PointMin.Y);
                max = Math.Max(point.Y, this.PointMax.Y);

                this.PointMin = new IntegerPrecisePoint(position, min, this.PointMax.Scale);
                this.PointMax = new IntegerPrecisePoint(position, max, this.PointMax.Scale);
            }
        }

        /// <summary>
        /// Widens the span to cover another line of the same orientation; a different orientation
        /// throws in debug and is ignored otherwise. Position is not compared here, so the result
        /// keeps this line's Position; Merge performs that check before calling.
        /// </summary>
        public void Union(AlignmentLine line)
        {
            if (this.Orientation != line.Orientation)
            {
                DebugThrow(new ArgumentException("合并的两条对齐线必须是同一方向。"));

                return;
            }

            var position = (int)this.Position;
            int min, max;

            if (this.Orientation == Orientation.Horizontal)
            {
                min = Math.Min(this.PointMin.X, line.PointMin.X);
                max = Math.Max(this.PointMax.X, line.PointMax.X);

                this.PointMin = new IntegerPrecisePoint(min, position, this.PointMax.Scale);
                this.PointMax = new IntegerPrecisePoint(max, position, this.PointMax.Scale);
            }
            else
            {
                min = Math.Min(this.PointMin.Y, line.PointMin.Y);
                max = Math.Max(this.PointMax.Y, line.PointMax.Y);

                this.PointMin = new IntegerPrecisePoint(position, min, this.PointMax.Scale);
                this.PointMax = new IntegerPrecisePoint(position, max, this.PointMax.Scale);
            }
        }

        /// <summary>
        /// Returns true only when a line with the same orientation and Position was absorbed. A
        /// point is absorbed through Union but the method still returns false, and any other data
        /// returns false with no change.
        /// </summary>
        public override bool Merge(AlignmentData data, double threshold)
        {
            if (data is AlignmentLine line)
            {
                if (this.Orientation != line.Orientation || this.Position != line.Position)
                {
                    return false;
                }

                this.Union(line);

                return true;
            }
            else if (data is AlignmentPoint point)
            {
                this.Union(point.Point);
            }

            return false;
        }

        /// <summary>
        /// Orders lines by Position only, returning the sign of the difference.
        /// </summary>
        public int CompareTo(AlignmentLine other)
        {
            var result = this.Position - other.Position;

            if (result > 0)
            {
                return 1;
            }

            if (result < 0)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Throws only in debug builds; in other builds the caller continues with its fallback.
        /// </summary>
        static void DebugThrow(Exception exception)
        {
            if (DebuggingProperties.IsDebug)

            {
                throw exception;
            }
        }
    }
}
