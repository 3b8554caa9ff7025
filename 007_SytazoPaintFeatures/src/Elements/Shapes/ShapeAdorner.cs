/*
 * Draws temporary preview graphics over a Slide or an Element while shapes are drawn or edited:
 * lines with arrowheads, free-form and Bezier paths with control handles, polygons with a
 * translucent fill, measured segments, guides, circles and intersection dots. Each preview piece
 * is a DrawingVisual held in one VisualCollection, which the adorner exposes to WPF as its visual
 * children, so the list order is the paint order. Most Draw methods append a visual and can first
 * drop the newest one, letting a caller replace the in-progress piece while earlier pieces stay.
 * DrawLineview and DrawFreeLineAllView clear the collection instead, and the polygon fill is kept
 * in one reused visual at index 0. Handle radii shrink as the adorned element's content scale
 * grows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using Sytazo.Paint.Framework;
using RenderOptions=System.Windows.Media.RenderOptions;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// Adorner whose visual children are exactly the visuals in _visualShape; nothing is rendered
    /// in OnRender.
    /// </summary>
    public class ShapeAdorner : Adorner
    {
        /// <summary>
        /// Owned by this adorner; index 0 is painted first and the last entry is the one RemoveLast
        /// and the remove/isClosed flags replace.
        /// </summary>
        private readonly VisualCollection _visualShape;
        private static readonly double DefaultStrokeThickness = 2;
        /// <summary>
        /// Static, so one pen is shared by every instance; the constructor freezes it before it is
        /// used in drawing.
        /// </summary>
        private static readonly Pen StrokePen = new Pen(FreeShapeInfo.FreeStroke, DefaultStrokeThickness);
        /// <summary>
        /// In the code shown, only SetGetNewViewInfo writes to it.
        /// </summary>
        private readonly AdornerViewInfo _viewInfo;
        /// <summary>
        /// True selects the larger 7-unit handle radius instead of 3 units, before scaling.
        /// </summary>
        private readonly bool _isDisplay;
        /// <summary>
        /// Fill visual for the polygon preview; it is null until InsertPolygonFillVisual first runs
        /// and is reused after that.
        /// </summary>
        private DrawingVisual _polygon;

        private double RadiuX
        {
            get
            {
                // The private constructor is reached only through the Slide and Element
                // constructors, so the throwing arm exists only to complete the switch.
                var scale = AdornedElement switch
                {
                    Slide slide => slide.GetContentScale(),
                    Framework.Element element => element.GetContentScale(),
                    _ => throw new InvalidOperationException("构造函数中已经限制了装饰元素类型，因此不可能是除 Slide 和 Element 之外的类型。")
                };

                // Dividing by the content scale keeps handles the same size on screen: at scale 2
                // a display adorner gets 7 / 2 = 3.5 and a normal one 3 / 2 = 1.5; at scale 4 a
                // normal one gets 0.75, which the next line raises to 1.1.
                var radiu = _isDisplay ? 7 / scale : 3 / scale;

                return radiu < 1.1 ? 1.1 : radiu;
            }
        }

        /// <summary>
        /// The two public constructors limit the adorned element to a Slide or an Element, which
        /// RadiuX relies on.
        /// </summary>
        public ShapeAdorner(Slide slide, bool isDisplay = false) : this(slide as UIElement, isDisplay)
        {

        }

        public ShapeAdorner(Framework.Element element, bool isDisplay = false) : this(element as UIElement, isDisplay)
        {

        }

        /// <summary>
        /// Shared setup; the casts in the public constructors route both of them here.
        /// </summary>
        private ShapeAdorner(UIElement element, bool isDisplay = false) : base(element)
        {
            _visualShape = new VisualCollection(this);
            this._viewInfo = new AdornerViewInfo();
            this._isDisplay = isDisplay;
            // Freezing the shared pen lets it be reused across visuals without change tracking.
            StrokePen.Freeze();
        }

        /// <summary>
        /// Removes every preview, including the polygon fill; _polygon keeps its reference, so
        /// InsertPolygonFillVisual builds a new one next time because the Contains check fails.
        /// </summary>
        public void ClearValue()
        {
            this._visualShape.Clear();
        }

        #region 添加图形画面
        /// <summary>
        /// Replaces all previews with a single line preview from firstPoint to secondPoint that
        /// uses the shape's own stroke, thickness and dash pattern, plus any arrowheads.
        /// </summary>
        public void DrawLineview(ShapeBase shape, Point firstPoint, Point secondPoint)
        {
            // A shape that supplies its own preview bypasses the default drawing, but the
            // collection is still reduced to that one visual.
            if (shape is ICustomShapePreviewProvider provider)
            {
                var visual = provider.BuildLineview(firstPoint, secondPoint);
                _visualShape.Clear();
                _visualShape.Add(visual);
                return;
            }

            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc2 = drawingvisual.RenderOpen())
            {
                Pen pen = new Pen(shape.Stroke, shape.StrokeThickness);
                pen.LineJoin = PenLineJoin.Miter;
                pen.DashStyle = new DashStyle() { Dashes = shape.DashArray };
                // The 0.8 opacity applies to everything drawn after it in this context, arrowheads
                // included; disposing the context ends the push.
                dc2.PushOpacity(0.8);
                dc2.DrawLine(pen, firstPoint, secondPoint);
                // The clone lets arrowheads get their own dash style without changing the line's
                // pen.
                Pen pen1 = pen.Clone();
                // When IsArrowDash is null or true, the arrowheads keep the line's dash pattern;
                // only an explicit false makes them solid.
                if (shape.IsArrowDash.HasValue)
                {
                    if (!shape.IsArrowDash.Value)
                    {
                        pen1.DashStyle = DashStyles.Solid;
                    }
                }
                if (shape.EndArrow == ArrowType.Arrow)
                {
                    var arrowP1 = new Point();
                    var arrowP2 = new Point();
                    // The arrow tip is at secondPoint, so firstPoint is passed first to give the
                    // direction.
                    ShapeElementHelper.GetArrowPoints(firstPoint, secondPoint, ref arrowP1, ref arrowP2, shape.StrokeThickness);
                    dc2.DrawGeometry(null, pen1, CreateArrowGeometry(arrowP1, arrowP2, secondPoint));
                }
                if (shape.StartArrow == ArrowType.Arrow)
                {
                    var arrowP1 = new Point();
                    var arrowP2 = new Point();
                    // The arguments are swapped so the start arrow points outward at firstPoint.
                    ShapeElementHelper.GetArrowPoints(secondPoint, firstPoint, ref arrowP1, ref arrowP2, shape.StrokeThickness);
                    dc2.DrawGeometry(null, pen1, CreateArrowGeometry(arrowP1, arrowP2, firstPoint));
                }
            }
            _visualShape.Clear();
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Builds an open, unfilled chevron p1 to tip p to p2; only the two strokes are drawn.
        /// </summary>
        private Geometry CreateArrowGeometry(Point p1, Point p2, Point p)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = streamGeometry.Open())
            {
                sgc.BeginFigure(p1, false, false);
                sgc.LineTo(p, true, false);
                sgc.LineTo(p2, true, false);
            }
            return streamGeometry;
        }

        /// <summary>
        /// Replaces all previews with the whole free-form path at half opacity, rotated by rotation
        /// degrees about rotatedPoint so it lines up with a rotated shape.
        /// </summary>
        public void DrawFreeLineAllView(Brush stroke, Brush fill, List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed, double strokeThickness,
            double rotation,
            Point rotatedPoint)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {

                Pen pen = new Pen(stroke, strokeThickness);
                // The pen is frozen because it is fixed once the visual has been rendered.
                pen.Freeze();
                Geometry geometry = GeometryHelper.GetBezierGeometry(freeLinePoints, bezierInfos, isClosed, true);
                dc.DrawGeometry(fill, pen, geometry);
            }

            visual.Opacity = 0.5;
            visual.Transform = new RotateTransform(rotation, rotatedPoint.X, rotatedPoint.Y);
            _visualShape.Clear();
            _visualShape.Add(visual);
        }

        /// <summary>
        /// Adds a red dot at curPoint; with remove set, the newest visual is dropped first, so a
        /// moving intersection dot replaces itself.
        /// </summary>
        public void DrawIntersectPoint(Point curPoint, bool remove)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                dc.DrawEllipse(Brushes.Red, null, curPoint, RadiuX, RadiuX);
            }
            if (remove)
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Shows the whole path, then an extra visual with handles for the point at index edit: a
        /// dashed line and a dot to the previous point when types.Item1 is set, and to the next
        /// point when types.Item2 is set.
        /// </summary>
        public void DrawAllViewOfBezier(Brush stroke, Brush fill, List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed, double strokeThickness,
            Tuple<BezierType?, BezierType?> types,
            int edit,
            double rotation,
            Point rotatedPoint)
        {
            // That call clears the collection, so afterwards it holds the path visual with this
            // handle visual on top.
            DrawFreeLineAllView(stroke, fill, freeLinePoints, bezierInfos, isClosed, strokeThickness, rotation, rotatedPoint);
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                Pen pen = new Pen(FreeShapeInfo.FreeStroke, DefaultStrokeThickness);
                pen.DashStyle = new DashStyle(new double[] { 3, 3 }, 0);
                pen.Freeze();
                // Both pens use 3-on, 3-off dashes, and the white one is offset by 3, so its
                // dashes fill the gaps of the FreeStroke dashes and the line shows on both light
                // and dark backgrounds.
                Pen penWhite = new Pen(BrushCreator.GetOrCreate("#80FFFFFF"), DefaultStrokeThickness);
                penWhite.DashStyle = new DashStyle(new double[] { 3, 3 }, 3);
                penWhite.Freeze();
                Pen pen1 = new Pen(Brushes.Black, DefaultStrokeThickness);
                pen1.Freeze();
                if (types.Item1!= null)
                {
                    // The index wraps around: with 5 points and edit = 0, the previous point is
                    // index 4.
                    var pre = edit - 1 < 0 ? freeLinePoints.Count - 1 : edit - 1;
                    dc.DrawLine(penWhite, freeLinePoints[edit], freeLinePoints[pre]);
                    dc.DrawLine(pen, freeLinePoints[edit], freeLinePoints[pre]);
                    dc.DrawEllipse(Brushes.White, pen1, freeLinePoints[pre], 3.5, 3.5);

                }
                if (types.Item2 != null)
                {
                    // The index wraps forward: with 5 points and edit = 4, the next point is index
                    // 0.
                    var next = edit + 1 > freeLinePoints.Count - 1 ? 0 : edit + 1;
                    dc.DrawLine(penWhite, freeLinePoints[edit], freeLinePoints[next]);
                    dc.DrawLine(pen, freeLinePoints[edit], freeLinePoints[next]);
                    dc.DrawEllipse(Brushes.White, pen1, freeLinePoints[next], 3.5, 3.5);

                }

                dc.DrawEllipse(Brushes.White, pen1, freeLinePoints[edit], 3.5, 3.5);
            }
            // The same rotation as the path visual keeps the handles on the rotated outline.
            drawingvisual.Transform = new RotateTransform(rotation, rotatedPoint.X, rotatedPoint.Y);
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Previews one quadratic segment from p1 to p3 whose control point
        /// GeometryHelper.GetBezierP1 derives from p02 and the two ends; dots are drawn at p02 and
        /// p3.
        /// </summary>
        public void DrawBesizerFreeLine(Point p1, Point p02, Point p3, bool isRemoveLast, bool isClosed)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                // 创建线段几何的源
                var lineSegment = new StreamGeometry();
                using (StreamGeometryContext sgc = lineSegment.Open())
                {
                    sgc.BeginFigure(p1, false, false);
                    var p2 = GeometryHelper.GetBezierP1(p02, p1, p3);
                    sgc.QuadraticBezierTo(p2, p3, true, true);
                }
                dc.DrawGeometry(null, StrokePen, lineSegment);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p02, RadiuX, RadiuX);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p3, RadiuX, RadiuX);
            }
            // Removal runs only if the collection was not empty: isRemoveLast with isClosed drops
            // two visuals, and either flag alone drops one; with neither flag the new segment is
            // simply appended.
            if (_visualShape.Count > 0)
            {
                if (isRemoveLast)
                {
                    RemoveLast();
                    if (isClosed)
                    {
                        RemoveLast();
                    }
                }
                else
                {
                    if (isClosed)
                    {
                        RemoveLast();
                    }
                }

            }

            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Previews a quadratic curve from p0 to p2 with control point p1; when devicePoint is
        /// given, dots at it and at p1 are joined by a dashed control line.
        /// </summary>
        public void DrawQuadraticBezierLine(Point p0, Point p1, Point p2, Point? devicePoint, bool isRemoveLast, bool isClosed)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                Pen controlLinePen = new Pen(FreeShapeInfo.FreeStroke, DefaultStrokeThickness);
                controlLinePen.DashStyle = new DashStyle(new double[] { 2, 2 }, 2);
                controlLinePen.Freeze();
                // 创建线段几何的源
                var lineSegment = new StreamGeometry();
                using (StreamGeometryContext sgc = lineSegment.Open())
                {
                    sgc.BeginFigure(p0, false, false);
                    sgc.QuadraticBezierTo(p1, p2, true, true);
                }
                dc.DrawGeometry(null, StrokePen, lineSegment);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p2, RadiuX, RadiuX);

                if (devicePoint != null)
                {
                    dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, devicePoint.Value, RadiuX, RadiuX);
                    dc.DrawLine(controlLinePen, devicePoint.Value, p1);
                    dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p1, RadiuX, RadiuX);
                }
            }
            // At most one visual is removed here, even when both flags are set, unlike
            // DrawBesizerFreeLine.
            if (_visualShape.Count > 0 && (isRemoveLast | isClosed))
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }


        /// <summary>
        /// Appends the bare curve without handles and without removing anything; DrawGeometry does
        /// the drawing.
        /// </summary>
        public void DrawQuadraticBezierLineWithoutControlPoint(Point p0, Point p1, Point p2)
        {
            // 创建线段几何的源
            var lineSegment = new StreamGeometry();
            using (StreamGeometryContext sgc = lineSegment.Open())
            {
                sgc.BeginFigure(p0, false, false);
                sgc.QuadraticBezierTo(p1, p2, true, true);
            }

            DrawGeometry(lineSegment);
        }

        /// <summary>
        /// Strokes the geometry with the shared pen and appends it; there is no fill and nothing is
        /// removed.
        /// </summary>
        private void DrawGeometry(Geometry geometry)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                dc.DrawGeometry(null, StrokePen, geometry);
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Cubic version of the plain curve: p1 and p2 are control points and p3 is the end.
        /// </summary>
        public void DrawCubicBezierLineWithoutControlPoint(Point p0, Point p1, Point p2, Point p3)
        {
            // 创建线段几何的源
            var lineSegment = new StreamGeometry();
            using (StreamGeometryContext sgc = lineSegment.Open())
            {
                sgc.BeginFigure(p0, false, false);
                sgc.BezierTo(p1, p2, p3, true, true);
            }

            DrawGeometry(lineSegment);
        }

        /// <summary>
        /// Previews a cubic curve from p0 to p3 with controls p1 and p2, plus dots at p3,
        /// devicePoint and p2, with a dashed line from devicePoint to p2.
        /// </summary>
        public void DrawCubicBezierLine(Point p0, Point p1, Point p2, Point p3, Point devicePoint, bool isRemoveLast, bool isClosed)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                Pen controlLinePen = new Pen(FreeShapeInfo.FreeStroke, DefaultStrokeThickness);
                controlLinePen.DashStyle = new DashStyle(new double[] { 2, 2 }, 2);
                controlLinePen.Freeze();
                // 创建线段几何的源
                var lineSegment = new StreamGeometry();
                using (StreamGeometryContext sgc = lineSegment.Open())
                {
                    sgc.BeginFigure(p0, false, false);
                    sgc.BezierTo(p1, p2, p3, true, true);
                }
                dc.DrawGeometry(null, StrokePen, lineSegment);

                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p3, RadiuX, RadiuX);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, devicePoint, RadiuX, RadiuX);
                dc.DrawLine(controlLinePen, devicePoint, p2);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, p2, RadiuX, RadiuX);
            }
            // Same removal rules as DrawBesizerFreeLine: both flags drop two visuals, either one
            // alone drops one.
            if (_visualShape.Count > 0)
            {
                if (isRemoveLast)
                {
                    RemoveLast();
                    if (isClosed)
                    {
                        RemoveLast();
                    }
                }
                else
                {
                    if (isClosed)
                    {
                        RemoveLast();
                    }
                }

            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Previews one straight free-line segment with a dot at its newest end; either flag
        /// replaces the newest visual.
        /// </summary>
        public void DrawFreeLine(Point prePoint, Point currentPoint, bool removeLast, bool isClosed)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                dc.DrawLine(StrokePen, prePoint, currentPoint);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, currentPoint, RadiuX, RadiuX);
            }
            if (_visualShape.Count > 0 && (removeLast | isClosed))
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Removal happens before drawing because InsertPolygonFillVisual may insert _polygon at
        /// index 0 during this call, and on an empty collection that fill would then be the last
        /// visual and be removed.
        /// </summary>
        public void DrawPolygon(Point prePoint, Point currentPoint, List<Point> allPoints, bool remove, bool isClosed, bool getCorrect)
        {
            if (_visualShape.Count > 0 && (remove | isClosed))
            {
                RemoveLast();
            }
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                dc.DrawLine(StrokePen, prePoint, currentPoint);
                // getCorrect paints the cursor dot red instead of the normal stroke brush.
                dc.DrawEllipse(getCorrect ? Brushes.Red : FreeShapeInfo.FreeStroke, StrokePen, currentPoint, RadiuX, RadiuX);
                // With two or more committed points, the translucent fill is refreshed, including
                // the cursor point; otherwise only the start dot is added.
                if (allPoints.Count >= 2)
                {
                    InsertPolygonFillVisual(allPoints, currentPoint);
                }
                else
                {
                    dc.DrawEllipse(FreeShapeInfo.FreeStroke, null, prePoint, RadiuX, RadiuX);
                }
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Previews a line with the caller's stroke, thickness and dash array, with handle dots at
        /// both ends; remove replaces the newest visual.
        /// </summary>
        public void DrawLine(Point prePoint, Point currentPoint, bool remove, double strokeThickness, Brush stroke, DoubleCollection array)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                // The dash pattern starts at offset 2, and the pen is frozen once built.
                Pen pen = new Pen(stroke, strokeThickness) { DashStyle = new DashStyle(array, 2) };
                pen.Freeze();
                dc.DrawLine(pen, prePoint, currentPoint);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, StrokePen, prePoint, RadiuX, RadiuX);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, StrokePen, currentPoint, RadiuX, RadiuX);
            }
            if (_visualShape.Count > 0 & remove)
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Draws the segment with a 7-unit tick at each end, both on the same side. For vec (10,
        /// 0), rotating by -90 degrees gives (0, -10), and the reversed vector (-10, 0) rotated by
        /// +90 also gives (0, -10), so both ticks point in -Y.
        /// </summary>
        public void DrawSegment(Point prePoint, Point currentPoint, bool remove, bool bIntersect)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                Vector vec = currentPoint - prePoint;
                Vector rotateVec = GetRotateVector(vec, -90);
                rotateVec.Normalize();
                dc.DrawLine(StrokePen, prePoint + rotateVec * 7, prePoint);
                dc.DrawLine(StrokePen, prePoint, currentPoint);
                vec = -vec;
                rotateVec = GetRotateVector(vec, 90);
                rotateVec.Normalize();
                dc.DrawLine(StrokePen, currentPoint, currentPoint + rotateVec * 7);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, StrokePen, prePoint, RadiuX, RadiuX);
                // bIntersect turns the end dot red.
                dc.DrawEllipse(bIntersect ? Brushes.Red : FreeShapeInfo.FreeStroke, StrokePen, currentPoint, RadiuX, RadiuX);
            }
            if (_visualShape.Count > 0 & remove)
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }
        /// <summary>
        /// Rotates v by angle degrees using a rotation matrix; Vector.Multiply applies the matrix
        /// to v.
        /// </summary>
        private Vector GetRotateVector(Vector v, double angle)
        {
            Matrix m = Matrix.Identity;
            m.Rotate(angle);
            return Vector.Multiply(v, m);
        }

        /// <summary>
        /// Draws a guide line with dots at both ends and at each intersect point; with an
        /// intersection given, a dashed red 16-unit corner mark is also drawn there.
        /// </summary>
        public void DrawGuides(List<Point> intersectPoints, Point prePoint, Point currentPoint, bool remove, Point? intersection)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                dc.DrawLine(StrokePen, prePoint, currentPoint);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, StrokePen, prePoint, RadiuX, RadiuX);
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, StrokePen, currentPoint, RadiuX, RadiuX);
                foreach (Point intersectPoint in intersectPoints)
                {
                    dc.DrawEllipse(Brushes.Red, StrokePen, intersectPoint, RadiuX, RadiuX);
                }
                if (intersection != null)
                {
                    Pen verticalLinePen = new Pen(Brushes.Red, DefaultStrokeThickness);
                    verticalLinePen.DashStyle = new DashStyle(new double[] { 2, 2 }, 2);
                    verticalLinePen.Freeze();
                    var vPre = prePoint - intersection.Value;
                    var vCur = currentPoint - intersection.Value;
                    // The mark is laid along the longer arm from the intersection, giving its
                    // first side direction.
                    var vNormalX = vPre.Length > vCur.Length ? vPre : vCur;
                    vNormalX.Normalize();
                    var end1P1 = intersection.Value + vNormalX * 16;
                    // The second side comes from the Vector extension GetRotateVector(90); the
                    // four lines trace intersection, end1P1, end2P2, end2P1 and back, a square
                    // corner when that vector is perpendicular.
                    var vNormalY = vNormalX.GetRotateVector(90);
                    var end2P1 = intersection.Value + vNormalY * 16;
                    var end2P2 = end2P1 + vNormalX * 16;
                    dc.DrawLine(verticalLinePen, intersection.Value, end1P1);
                    dc.DrawLine(verticalLinePen, end1P1, end2P2);
                    dc.DrawLine(verticalLinePen, end2P2, end2P1);
                    dc.DrawLine(verticalLinePen, end2P1, intersection.Value);
                }
            }
            if (_visualShape.Count > 0 & remove)
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Previews a circle around center through curPoint, with dots at both points: center (0,
        /// 0) and curPoint (3, 4) give radius 5.
        /// </summary>
        public void DrawEllipse(Point center, Point curPoint, bool remove, bool bIntersect)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                dc.DrawEllipse(FreeShapeInfo.FreeStroke, StrokePen, center, RadiuX, RadiuX);
                double r = (curPoint - center).Length;
                // A transparent fill rather than null leaves the circle's interior part of the
                // drawing.
                dc.DrawEllipse(Brushes.Transparent, StrokePen, center, r, r);
                dc.DrawEllipse(bIntersect ? Brushes.Red : FreeShapeInfo.FreeStroke, StrokePen, curPoint, RadiuX, RadiuX);
            }

            if (_visualShape.Count > 0 & remove)
            {
                RemoveLast();
            }
            _visualShape.Add(drawingvisual);
        }

        /// <summary>
        /// Keeps one translucent fill visual at index 0, beneath the line and dot visuals, covering
        /// the committed points plus the cursor point.
        /// </summary>
        public void InsertPolygonFillVisual(List<Point> allPoints, Point currentPoint)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = streamGeometry.Open())
            {
                // The figure is filled and closed, with unstroked edges, so only the area shows;
                // the outline comes from the other visuals.
                sgc.BeginFigure(allPoints[0], true, true);
                // Working on a copy keeps the caller's point list unchanged when currentPoint is
                // appended.
                var pushPoints = allPoints.ToList();
                pushPoints.Add(currentPoint);
                sgc.PolyLineTo(pushPoints, isStroked:false,isSmoothJoin: true);
            }
            // Opacity is set on a clone, which leaves the shared DefaultFill brush unchanged.
            var brush = ShapeDefaultInfo.DefaultFill.Clone();
            brush.Opacity = 0.5;
            // A missing or removed fill visual is recreated and put at the bottom; otherwise the
            // existing one is redrawn in place.
            if (!_visualShape.Contains(_polygon))
            {
                _polygon = new DrawingVisual();
                _visualShape.Insert(0, _polygon);
            }
            // RenderOpen replaces the previous fill content instead of adding to it.
            using (DrawingContext dc = _polygon.RenderOpen())
            {
                dc.DrawGeometry(brush, null, streamGeometry);
            }
        }

        /// <summary>
        /// Drops the fill visual but keeps the reference, so the next InsertPolygonFillVisual
        /// creates a new visual.
        /// </summary>
        public void RemovePolygon()
        {
            if (_visualShape.Contains(_polygon))
            {
                _visualShape.Remove(_polygon);
            }
        }

        /// <summary>
        /// Appends the full path with the default fill and shared stroke, without clearing or
        /// removing anything.
        /// </summary>
        public void DrawFreeLineAll(List<Point> freeLinePoints, BezierInfos bezierInfos, bool isClosed)
        {
            DrawingVisual drawingvisual = new DrawingVisual();
            using (DrawingContext dc = drawingvisual.RenderOpen())
            {
                Geometry geometry = GeometryHelper.GetBezierGeometry(freeLinePoints, bezierInfos, isClosed, true);
                dc.DrawGeometry(ShapeDefaultInfo.DefaultFill, StrokePen, geometry);
            }
            _visualShape.Add(drawingvisual);
        }

        public void SetGetNewViewInfo(bool isNew)
        {
            this._viewInfo.IsGetCorrectViewInfo = isNew;
        }

        /// <summary>
        /// Does nothing when the collection is empty, which the flag-driven removals rely on.
        /// </summary>
        public void RemoveLast()
        {
            if (_visualShape.Count >= 1)
            {
                _visualShape.RemoveAt(_visualShape.Count - 1);
            }
        }

        /// <summary>
        /// Keeps the first pointCount - 1 visuals and drops the rest: with 6 visuals and pointCount
        /// 3, it removes 4 starting at index 2 and leaves 2.
        /// </summary>
        public void RemoveRange(int pointCount)
        {
            int i = pointCount - 1;
            int j = _visualShape.Count - (pointCount - 1);
            if (_visualShape.Count > pointCount - 1)
            {
                _visualShape.RemoveRange(i, j);
            }
        }
        #endregion

        /// <summary>
        /// Appends an outside visual, which then takes part in RemoveLast and the other index-based
        /// removals.
        /// </summary>
        public void AddVisual(Visual visual)
        {
            _visualShape.Add(visual);
        }

        /// <summary>
        /// WPF reads the children through these two members; their order is the paint order.
        /// </summary>
        protected override int VisualChildrenCount => _visualShape.Count;
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _visualShape.Count)
            {
                throw new ArgumentOutOfRangeException();
            }
            return _visualShape[index];
        }
    }
}
