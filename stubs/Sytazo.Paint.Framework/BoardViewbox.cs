// Stand-in for Sytazo.Paint.Framework.BoardViewbox (the maker's whiteboard framework).
using System;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Fitting of the board content into the visible area.
    /// </summary>
    public class BoardViewbox
    {
        public double AutoFitScaleFactor { get; set; } = 1;

        public Vector AutoFitCenterOffset { get; set; }

        /// <summary>
        /// The part of the board hidden at each side (e.g. by toolbars), as an offset.
        /// </summary>
        public Vector BoardOffset { get; set; }

        public Vector GetAutoCenterOffset(double scale) => AutoFitCenterOffset * (scale / Math.Max(AutoFitScaleFactor, double.Epsilon));
    }
}
