// Stand-in for Sytazo.Internal.Ink.StrokeRenderer (the maker's copy of WPF's internal ink geometry).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Internal.Ink
{
    public static class StrokeRenderer
    {
        /// <summary>
        /// Marks, in a contour point list, that the following points belong to an arc.
        /// </summary>
        public static readonly Point ArcToMarker = new Point(double.MinValue, double.MinValue);

        public enum RectCompareResult
        {
            Intersection,
            Rect2ContainsRect1,
            NoItersection,
        }

        /// <summary>
        /// The outline of the iterator's points, through WPF's own stroke geometry.
        /// </summary>
        public static void CalcGeometryAndBounds(StrokeNodeIterator iterator, DrawingAttributes drawingAttributes, bool calculateBounds, out Geometry geometry, out Rect bounds)
        {
            if (iterator.StylusPoints.Count == 0)
            {
                geometry = Geometry.Empty;
                bounds = Rect.Empty;
                return;
            }

            var stroke = new Stroke(iterator.StylusPoints.Clone(), drawingAttributes);
            geometry = stroke.GetGeometry(drawingAttributes);
            bounds = geometry.Bounds;
        }

        /// <summary>
        /// How far rect2 lies inside rect1: contained, overlapping by more than the given percent of
        /// its area, or apart.
        /// </summary>
        public static RectCompareResult FuzzyContains(Rect rect1, Rect rect2, double percentIntersect)
        {
            if (rect1.Contains(rect2))
            {
                return RectCompareResult.Rect2ContainsRect1;
            }

            var intersection = Rect.Intersect(rect1, rect2);
            if (intersection.IsEmpty || rect2.Width * rect2.Height <= 0)
            {
                return RectCompareResult.NoItersection;
            }

            var percent = intersection.Width * intersection.Height / (rect2.Width * rect2.Height) * 100;
            return percent >= percentIntersect ? RectCompareResult.Intersection : RectCompareResult.NoItersection;
        }

        public static void AddFigureToStreamGeometryContext(StreamGeometryContext context, List<Point> points, bool isBezierFigure)
        {
            var figure = new List<Point>(points.Count);
            foreach (var point in points)
            {
                if (point != ArcToMarker)
                {
                    figure.Add(point);
                }
            }

            if (figure.Count < 2)
            {
                return;
            }

            context.BeginFigure(figure[0], true, true);
            figure.RemoveAt(0);
            context.PolyLineTo(figure, true, true);
        }

        /// <summary>
        /// One figure of the ab points followed by the dc points reversed; the lists are emptied.
        /// </summary>
        public static void ReverseDCPointsRenderAndClear(StreamGeometryContext context, List<Point> abPoints, List<Point> dcPoints, List<Point> polyLinePoints, bool isEllipse, bool clear)
        {
            polyLinePoints.Clear();
            polyLinePoints.AddRange(abPoints);
            for (int i = dcPoints.Count - 1; i >= 0; i--)
            {
                polyLinePoints.Add(dcPoints[i]);
            }

            AddFigureToStreamGeometryContext(context, polyLinePoints, isEllipse);
            polyLinePoints.Clear();
            if (clear)
            {
                abPoints.Clear();
                dcPoints.Clear();
            }
        }

        public static void RenderTwoStrokeNodes(StreamGeometryContext context, StrokeNode strokeNodePrevious, Rect strokeNodePreviousBounds, StrokeNode strokeNodeCurrent, Rect strokeNodeCurrentBounds, List<Point> pointBuffer1, List<Point> pointBuffer2, List<Point> pointBuffer3)
        {
            pointBuffer1.Clear();
            strokeNodePrevious.GetContourPoints(pointBuffer1);
            AddFigureToStreamGeometryContext(context, pointBuffer1, strokeNodePrevious.IsEllipse);
            pointBuffer1.Clear();
            strokeNodeCurrent.GetContourPoints(pointBuffer1);
            AddFigureToStreamGeometryContext(context, pointBuffer1, strokeNodeCurrent.IsEllipse);
            pointBuffer1.Clear();
            strokeNodeCurrent.GetPointsAtStartOfSegment(pointBuffer2, pointBuffer3);
            strokeNodeCurrent.GetPointsAtEndOfSegment(pointBuffer2, pointBuffer3);
            ReverseDCPointsRenderAndClear(context, pointBuffer2, pointBuffer3, pointBuffer1, strokeNodeCurrent.IsEllipse, true);
        }
    }
}
