/*
 * Draws a frame of repeated image tiles along the four edges of the element: TopIamge across y 0,
 * BottomIamge along y ActualHeight, LeftIamge down x 0 and RightIamge down x ActualWidth, each
 * shifted by Margin. OnRender paints the background, pushes a pixel-snapping guideline set, then
 * runs the four strip painters. The painters share one pattern: the first tile is cut to a
 * diagonal half, middle tiles are plain rectangles, and the final stretch is drawn as a full tile
 * plus two trimmed pieces. With square images of equal size and edge lengths that are whole
 * numbers of tiles, the two strips meeting at each corner draw complementary halves of the same
 * square. CreatePathGemetry turns every cut into a closed polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Windows.Mathematics;

namespace Sytazo.Paint.Images
{
    public class TiledBrushImage : FrameworkElement
    {
        public ImageSource LeftIamge { get; set; }

        public ImageSource TopIamge { get; set; }

        public ImageSource RightIamge { get; set; }

        public ImageSource BottomIamge { get; set; }

        public Brush Background { get; set; }

        /// <summary>
        /// Any null image throws ArgumentNullException; Background stays null until it is set.
        /// </summary>
        public TiledBrushImage(ImageSource leftIamge, ImageSource topIamge, ImageSource rightIamge, ImageSource bottomIamge)
        {
            LeftIamge = leftIamge ?? throw new ArgumentNullException(nameof(leftIamge));
            TopIamge = topIamge ?? throw new ArgumentNullException(nameof(topIamge));
            RightIamge = rightIamge ?? throw new ArgumentNullException(nameof(rightIamge));
            BottomIamge = bottomIamge ?? throw new ArgumentNullException(nameof(bottomIamge));
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Skips all drawing when the element is narrower than the four image widths added
            // together, or shorter than the four heights added together. With four 10x10 images it
            // needs at least 40x40.
            if (ActualWidth < LeftIamge.Width + TopIamge.Width + RightIamge.Width + BottomIamge.Width ||
                ActualHeight < LeftIamge.Height + TopIamge.Height + RightIamge.Height + BottomIamge.Height)
            {
                return;
            }

            // A transparent fill over the whole area keeps it hit-testable when Background is
            // null, in which case the next call paints nothing.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            dc.DrawRectangle(Background, null, new Rect(0, 0, ActualWidth, ActualHeight));
            // X guidelines at multiples of TopIamge.Width and Y guidelines at multiples of
            // LeftIamge.Height snap tile seams to device pixels. The set covers all four strips
            // and is removed by the Pop after them.
            dc.PushGuidelineSet(new GuidelineSet(GetGuidelines(ActualWidth, TopIamge.Width), GetGuidelines(ActualHeight, LeftIamge.Height)));
            DrawTopLine(dc);
            DrawBottomLine(dc);
            DrawLeftLine(dc);
            DrawRightLine(dc);
            dc.Pop();
        }

        /// <summary>
        /// Returns the multiples of singleLength from singleLength up to the first one that reaches
        /// totalLength. For total 25 and single 10 it gives 10, 20, 30, and for total 10 and single
        /// 10 just 10. A total shorter than one tile gives 0 and singleLength.
        /// </summary>
        private double[] GetGuidelines(double totalLength, double singleLength)
        {
            if (totalLength < singleLength)
            {
                return new[] { 0, singleLength };
            }

            var result = new List<double>();
            double runningTotal = singleLength;
            while (runningTotal < totalLength)
            {
                result.Add(runningTotal);
                runningTotal += singleLength;
            }

            result.Add(runningTotal);

            return result.ToArray();
        }

        /// <summary>
        /// Names the corner triangle a single tile loses: GetTriangleGeometry keeps the opposite
        /// side of a diagonal.
        /// </summary>
        private enum TriangleType
        {
            TopLeft,
            BottomLeft,
            TopRight,
            BottomRight
        }

        /// <summary>
        /// runWidth is the width still to cover and runningX the width already covered, so each
        /// pass places one TopIamge-sized tile and then steps by its width.
        /// </summary>
        private void DrawTopLine(DrawingContext dc)
        {
            var width = TopIamge.Width;
            var height = TopIamge.Height;
            var runWidth = ActualWidth;
            while (runWidth > 0)
            {
                var runningX = ActualWidth - runWidth;
                var brushFill = new ImageBrush(TopIamge);
                //将Fill的几何刻度设置为图片尺寸
                brushFill.ViewboxUnits = BrushMappingMode.Absolute;
                // The viewbox shrinks to the remaining width when less than one tile is left, so
                // only that part of the image is used.
                brushFill.Viewbox = new Rect(0, 0, runWidth > width ? width : runWidth, height);
                var rectBursh = brushFill as Brush;
                rectBursh.Freeze();
                // The first tile keeps its upper-right half. At the same origin, the left strip's
                // first tile keeps the lower-left half.
                if (Nearly.Equals(runningX, 0, 1E-5))
                {
                    dc.DrawGeometry(rectBursh, null, GetTriangleGeometry(new Rect(runningX + Margin.Left, 0 + Margin.Top, width, height), TriangleType.BottomLeft));

                }
                else if (runWidth <= 2 * width)
                {
                    //绘制矩形
                    dc.DrawRectangle(rectBursh, null, new Rect(runningX + Margin.Left, 0 + Margin.Top, width, height));
                    runningX += width;
                    var rect1 = new Rect(runningX + Margin.Left, 0 + Margin.Top, width, height);
                    // Traced with ActualWidth 50 and width 10: passes at x 0, 10 and 20 draw the
                    // cut tile and two rectangles. At runWidth 20 this branch draws [30,40], rect1
                    // at [40,50], and rect2 at x 50 with width 10, where the right strip's column
                    // starts.
                    var rect2 = new Rect(runningX + rect1.Width + Margin.Left, 0 + Margin.Top, Math.Max(0, runWidth - rect1.Width),
                        height);
                    // geometry2 keeps the upper-left half of rect2, which complements the right
                    // strip's first tile.
                    var geometrys = GetTriangleGeometry(rect1, rect2, true, true);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item1);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item2);
                    // Setting runWidth to 0 before the width is subtracted makes it negative, so
                    // the loop ends after this closing stretch.
                    runWidth = 0;
                }
                else
                {
                    // A middle tile is drawn as a full rectangle.
                    dc.DrawRectangle(rectBursh, null, new Rect(runningX + Margin.Left, 0 + Margin.Top, width, height));
                }

                runWidth -= width;
            }
        }

        /// <summary>
        /// Mirrors DrawTopLine one row lower, at y ActualHeight. Its rectangles are also clipped to
        /// the remaining width.
        /// </summary>
        private void DrawBottomLine(DrawingContext dc)
        {
            var width = BottomIamge.Width;
            var height = BottomIamge.Height;
            var runWidth = ActualWidth;
            while (runWidth >= 0)
            {
                Console.WriteLine(runWidth);
                var runningX = ActualWidth - runWidth;
                var brushFill = new ImageBrush(BottomIamge);
                //将Fill的几何刻度设置为图片尺寸
                brushFill.ViewboxUnits = BrushMappingMode.Absolute;
                brushFill.Viewbox = new Rect(0, 0, runWidth > width ? width : runWidth, height);
                var rectBursh = brushFill as Brush;
                rectBursh.Freeze();
                if (Nearly.Equals(runningX, 0, 1E-5))
                {
                    // The first tile keeps its lower-right half, which complements the left
                    // strip's closing piece at the same square.
                    dc.DrawGeometry(rectBursh, null, GetTriangleGeometry(new Rect(runningX + Margin.Left, ActualHeight + Margin.Top, width, height), TriangleType.TopLeft));
                }
                else if (runWidth <= 2 * width)
                {
                    dc.DrawRectangle(rectBursh, null, new Rect(runningX + Margin.Left, ActualHeight + Margin.Top, runWidth > width ? width : runWidth, height));
                    runningX += width;
                    var rect1 = new Rect(runningX + Margin.Left, ActualHeight + Margin.Top, width, height);
                    var rect2 = new Rect(runningX + rect1.Width + Margin.Left, ActualHeight + Margin.Top, Math.Max(0, runWidth - rect1.Width),
                        height);
                    // geometry2 keeps the lower-left half of rect2, meeting the upper-right piece
                    // the right strip draws at x ActualWidth, y ActualHeight.
                    var geometrys = GetTriangleGeometry(rect1, rect2, true, false);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item1);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item2);
                    runWidth = 0;
                }
                else
                {
                    dc.DrawRectangle(rectBursh, null, new Rect(runningX + Margin.Left, ActualHeight + Margin.Top, runWidth > width ? width : runWidth, height));
                }

                runWidth -= width;
            }
        }

        /// <summary>
        /// Works like DrawTopLine but runs down the y axis, with runHeight and runningY in place of
        /// the width and x values.
        /// </summary>
        private void DrawLeftLine(DrawingContext dc)
        {
            var width = LeftIamge.Width;
            var height = LeftIamge.Height;
            var runHeight = ActualHeight;
            while (runHeight >= 0)
            {
                var runningY = ActualHeight - runHeight;
                var brushFill = new ImageBrush(LeftIamge);
                //将Fill的几何刻度设置为图片尺寸
                brushFill.ViewboxUnits = BrushMappingMode.Absolute;
                brushFill.Viewbox = new Rect(0, 0, width, runHeight > height ? height : runHeight);
                var rectBursh = brushFill as Brush;
                rectBursh.Freeze();
                if (Nearly.Equals(runningY, 0, 1E-5))
                {
                    // The first tile keeps its lower-left half, which complements the top strip's
                    // first tile.
                    dc.DrawGeometry(rectBursh, null, GetTriangleGeometry(new Rect(0 + Margin.Left, runningY + Margin.Top, width, height), TriangleType.TopRight));
                }
                else if (runHeight <= 2 * height)
                {
                    dc.DrawRectangle(rectBursh, null, new Rect(0 + Margin.Left, runningY + Margin.Top, width, height));
                    runningY += height;
                    var rect1 = new Rect(0 + Margin.Left, runningY + Margin.Top, width, height);
                    var rect2 = new Rect(0 + Margin.Left, runningY + rect1.Height + Margin.Top, width, Math.Max(0, runHeight - rect1.Height));
                    // geometry2 keeps the upper-left half of rect2, which sits at y ActualHeight
                    // and meets the bottom strip's first tile.
                    var geometrys = GetTriangleGeometry(rect1, rect2, false, false);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item1);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item2);
                    runHeight = 0;
                }
                else
                {
                    dc.DrawRectangle(rectBursh, null,
                        new Rect(0 + Margin.Left, runningY + Margin.Top, width,
                            height));
                }

                runHeight -= height;
            }
        }

        /// <summary>
        /// Runs down the column at x ActualWidth in the same way as DrawLeftLine.
        /// </summary>
        private void DrawRightLine(DrawingContext dc)
        {
            var width = RightIamge.Width;
            var height = RightIamge.Height;
            var runHeight = ActualHeight;
            while (runHeight >= 0)
            {
                var runningY = ActualHeight - runHeight;
                var brushFill = new ImageBrush(RightIamge);
                //将Fill的几何刻度设置为图片尺寸
                brushFill.ViewboxUnits = BrushMappingMode.Absolute;
                brushFill.Viewbox = new Rect(0, 0, width, runHeight > height ? height : runHeight);
                var rectBursh = brushFill as Brush;
                rectBursh.Freeze();
                if (Nearly.Equals(runningY, 0, 1E-5))
                {
                    // The first tile keeps its lower-right half, which complements the top strip's
                    // closing piece at the same square.
                    dc.DrawGeometry(rectBursh, null, GetTriangleGeometry(new Rect(ActualWidth + Margin.Left, runningY + Margin.Top, width, height), TriangleType.TopLeft));
                }
                else if (runHeight <= 2 * height)
                {
                    dc.DrawRectangle(rectBursh, null, new Rect(ActualWidth + Margin.Left, runningY + Margin.Top, width, height));
                    runningY += height;
                    var rect1 = new Rect(ActualWidth + Margin.Left, runningY + Margin.Top, width, height);
                    var rect2 = new Rect(ActualWidth + Margin.Left, runningY + rect1.Height + Margin.Top, width, Math.Max(0, runHeight - rect1.Height));
                    // geometry2 keeps the upper-right half of rect2, which complements the bottom
                    // strip's closing piece.
                    var geometrys = GetTriangleGeometry(rect1, rect2, false, true);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item1);
                    dc.DrawGeometry(rectBursh, null, geometrys.Item2);
                    runHeight = 0;
                }
                else
                {
                    dc.DrawRectangle(rectBursh, null,
                        new Rect(ActualWidth + Margin.Left, runningY + Margin.Top, width,
                            height));
                }

                runHeight -= height;
            }
        }

        /// <summary>
        /// Each case walks five points around the rectangle and closes the figure. For BottomRight
        /// the points are (Left+1, Bottom), BottomLeft, TopLeft, TopRight and (Right, Top+1), which
        /// keeps the area above the diagonal between the first and last point. The 1-unit offsets
        /// move the diagonal's ends off the exact corners.
        /// </summary>
        private Geometry GetTriangleGeometry(Rect rect, TriangleType clipTriangleType)
        {
            return clipTriangleType switch
            {
                TriangleType.BottomRight => CreatePathGemetry(new Point(rect.Left + 1, rect.Bottom), rect.BottomLeft,
                    rect.TopLeft, rect.TopRight, new Point(rect.Right, rect.Top + 1)),
                TriangleType.BottomLeft => CreatePathGemetry(new Point(rect.Right - 1, rect.Bottom), rect.BottomRight,
                    rect.TopRight, rect.TopLeft, new Point(rect.Left, rect.Top + 1)),
                TriangleType.TopLeft => CreatePathGemetry(new Point(rect.Right - 1, rect.Top), rect.TopRight,
                    rect.BottomRight, rect.BottomLeft, new Point(rect.Left, rect.Bottom - 1)),
                _ => CreatePathGemetry(new Point(rect.Left + 1, rect.Top), rect.TopLeft, rect.BottomLeft,
                    rect.BottomRight, new Point(rect.Right, rect.Bottom - 1))
            };
        }

        /// <summary>
        /// The flags select the strip: true,true is top, true,false bottom, false,false left and
        /// false,true right. rect2's size along the strip sets the cut depth. geometry2 is a
        /// diagonal half of rect2, while geometry1 trims rect1 at that size plus 1. With a full
        /// 10-unit rect2 the trim points land at 11, outside rect1, so geometry1 covers it
        /// completely.
        /// </summary>
        private Tuple<Geometry, Geometry> GetTriangleGeometry(Rect rect1, Rect rect2, bool isHorizontal, bool isClipLeft)
        {
            if (isHorizontal && isClipLeft)
            {
                var width = rect2.Width;
                var geometry1 = CreatePathGemetry(rect1.TopLeft, rect1.BottomLeft, new Point(rect1.Left + width + 1, rect1.Bottom),
                    new Point(rect1.Right, rect1.Top + width + 1), rect1.TopRight);
                var geometry2 = CreatePathGemetry(rect2.TopLeft, new Point(rect2.Left, rect2.Top + width + 1),
                    new Point(rect2.Right, rect2.Top + 1), rect2.TopRight);
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
            else if (isHorizontal && !isClipLeft)
            {
                var width = rect2.Width;
                var geometry1 = CreatePathGemetry(rect1.TopLeft, rect1.BottomLeft, rect1.BottomRight,
                    new Point(rect1.Right, rect1.Bottom - width - 1), new Point(rect1.Left + width + 1, rect1.Top));
                var geometry2 = CreatePathGemetry(rect2.BottomLeft, rect2.BottomRight, new Point(rect2.Right, rect2.Bottom - 1),
                    new Point(rect2.Left, rect2.Bottom - width - 1));
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
            else if (!isHorizontal && isClipLeft)
            {
                var height = rect2.Height;
                var geometry1 = CreatePathGemetry(rect1.TopLeft, new Point(rect1.Left, rect1.Top + height + 1), new Point(rect1.Right - height - 1, rect1.Bottom), rect1.BottomRight, rect1.TopRight);
                var geometry2 = CreatePathGemetry(rect2.TopRight, new Point(rect2.Right - height - 1, rect2.Top),
                    new Point(rect2.Right - 1, rect2.Bottom), rect2.BottomRight);
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
            else
            {
                var height = rect2.Height;
                var geometry1 = CreatePathGemetry(rect1.TopLeft, rect1.BottomLeft, new Point(rect1.Left + height + 1, rect1.Bottom),
                    new Point(rect1.Right, rect1.Top + height + 1), rect1.TopRight);
                var geometry2 = CreatePathGemetry(rect2.TopLeft, rect2.BottomLeft, new Point(rect2.Left + 1, rect2.Bottom),
                    new Point(rect2.Left + height + 1, rect2.Top));
                return new Tuple<Geometry, Geometry>(geometry1, geometry2);
            }
        }

        /// <summary>
        /// Starts the figure at start and adds an unstroked straight LineSegment to each further
        /// point. Closing the figure joins the last point back to start, so callers list only the
        /// corners. Every caller passes a null pen, so only the fill shows.
        /// </summary>
        private PathGeometry CreatePathGemetry(Point start, params Point[] points)
        {
            var segments = new List<PathSegment>();
            foreach (var point in points)
            {
                segments.Add(new LineSegment(point, false));
            }

            return new PathGeometry()
            {
                Figures = new PathFigureCollection()
                {
                    new PathFigure(start,
                        segments,
                        true /* The figure is closed */
                    )
                }
            };
        }
    }
}
