/*
 * Holds a rectangle and one of its corners as immutable alignment data. The attribute binds it to
 * AlignmentBoundsPresenter, which draws the rectangle's two diagonals.
 */
using System.Windows;
using System.Diagnostics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示一个对齐矩形。
    /// </summary>
    [AlignmentPresenter(typeof(AlignmentBoundsPresenter))]
    [DebuggerDisplay("AlignmentBounds: Bounds={Bounds,nq}")]
    public sealed class AlignmentBounds : AlignmentData
    {
        public AlignmentBounds(Rect bounds, BoundsCorner corner)
        {
            this.Bounds = bounds;
            this.Corner = corner;
        }

        /// <summary>
        /// 对齐矩形的范围。
        /// </summary>
        public Rect Bounds
        {
            get;
        }

        public BoundsCorner Corner
        {
            get;
        }

        /// <summary>
        /// Lists the corners clockwise, starting from the top left.
        /// </summary>
        public enum BoundsCorner
        {
            TopLeft,
            TopRight,
            BottomRight,
            BottomLeft
        }
    }
}
