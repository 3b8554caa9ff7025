/*
 * Describes a measured span along one side of a bounds. The constructor checks that both points
 * share a horizontal or vertical line, sorts them into PointMin and PointMax, and stores the
 * shared coordinate as Position. Direction names the side and must match the axis: Top or Bottom
 * for a horizontal span, Left or Right for a vertical one. Point arguments are first converted to
 * IntegerPrecisePoint through AlignerBase.PreciseFactory. AlignmentLengthPresenter draws the
 * result.
 */
using System;
using System.Windows;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;
using System.Diagnostics;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示一个对齐长度。
    /// </summary>
    [AlignmentPresenter(typeof(AlignmentLengthPresenter))]
    [DebuggerDisplay("AlignmentLength: Min={PointMin,nq}, Max={PointMax,nq}")]
    public sealed class AlignmentLength : AlignmentData, IComparable<AlignmentLine>
    {
        public AlignmentLength(Point point1, Point point2, BoundsDirection direction)
            : this(AlignerBase.PreciseFactory.Convert(point1), AlignerBase.PreciseFactory.Convert(point2), direction)
        {
        }
        
        public AlignmentLength(IntegerPrecisePoint point1, IntegerPrecisePoint point2, BoundsDirection direction)
        {
            // A diagonal pair shares neither coordinate and always throws.
            if (point1.X != point2.X && point1.Y != point2.Y)
            {
                throw new ArgumentException($"对齐线的两个点必须在同一水平线或垂直线上。point1:({point1}), point2:({point2})");
            }

            // Identical points are rejected, as happens for an element whose width or height is
            // zero.
            if (point1 == point2)
            {
                throw new ArgumentException($"不能使用两个相同的点 {point1} 创建对齐线，是否出现元素宽或高等于零的情况？");
            }

            // A shared Y means the span is horizontal. Example: (30,5) and (10,5) with Top give
            // PointMin (10,5), PointMax (30,5) and Position 5.
            switch(point1.Y == point2.Y)
            {
                case true:
                    switch(direction)
                    {
                        case BoundsDirection.Top:
                        case BoundsDirection.Bottom:
                            this.PointMin = point1.X < point2.X ? point1 : point2;
                            this.PointMax = point1.X < point2.X ? point2 : point1;
                            this.Position = point1.GetY();
                            break;
                        default:
                            // A horizontal span given Left or Right throws here.
                            throw new ArgumentException("指定的线段方向与实际的线段方向不一致。", nameof(direction));
                    }
                    break;
                default:
                    // The checks above guarantee X is shared once Y differs, so this branch always
                    // holds the vertical case.
                    if(point1.X == point2.X)
                    {
                        switch(direction)
                        {
                            case BoundsDirection.Left:
                            case BoundsDirection.Right:
                                this.PointMin = point1.Y < point2.Y ? point1 : point2;
                                this.PointMax = point1.Y < point2.Y ? point2 : point1;
                                this.Position = point1.GetX();
                                break;
                            default:
                                throw new ArgumentException("指定的线段方向与实际的线段方向不一致。", nameof(direction));
                        }
                    }
                    break;
            }

            this.Direction = direction;
        }

        public BoundsDirection Direction { get; }
        public IntegerPreciseDouble Position { get; }

        public IntegerPrecisePoint PointMin { get; }
        public IntegerPrecisePoint PointMax { get; }

        /// <summary>
        /// Orders by Position only and reduces the difference to its sign. For example, 12 against
        /// 7 returns 1 and equal positions return 0.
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
        /// Top and Bottom go with horizontal spans, Left and Right with vertical ones.
        /// </summary>
        public enum BoundsDirection
        {
            Left,
            Top,
            Right,
            Bottom,
        }
    }
}
