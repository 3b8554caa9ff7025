/*
 * Draws an open curve through KeyPoints, with the segment kinds given by BezierInfos and optional
 * arrowheads at either end. RefreshKeyPoints computes arrowhead points from a point just inside
 * each end. RedrawGeometry then builds the curve, moves it and the KeyPoints so its bounds start
 * at the origin, and draws the arrows shifted by the same OffsetXy. Saving stores the curve as
 * path data, and loading parses it back into KeyPoints and BezierInfos.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 曲线图形。
    /// </summary>
    public class FreeLineShape : LineShapeBase
    {
        /// <summary>
        /// Each access returns a new list. The eight points match DefaultBezierInfos: a quadratic
        /// over points 0 to 2, a cubic over 2 to 5, and a quadratic over 5 to 7.
        /// </summary>
        public static List<Point> DefaultBezierLinePoints => new List<Point>
        {
            new Point(0.0, 154.8),
            new Point(120.5, 130.2),
            new Point(145.2, 94.1),
            new Point(165.4, 66.0),
            new Point(11.4, 95.9),
            new Point(7.92, 52.8),
            new Point(6.16, 15.0),
            new Point(120.5, 0.0)
        };

        public static BezierInfos DefaultBezierInfos => new BezierInfos
            {
                BezierIndexList = new List<int>{0, 2, 5},
                BezierTypes = new List<BezierType>{BezierType.Quadratic, BezierType.Cubic, BezierType.Quadratic}
            };

        public BezierInfos BezierInfos { get; set; }

        private StreamGeometry _arrowGeometry;

        /// <summary>
        /// Maps each arrow tip to its wing points in pairs. Point keys match only on exact
        /// coordinates, so two tips share an entry only when they are identical.
        /// </summary>
        private readonly Dictionary<Point, List<Point>> _arrowPointsDictionary =
            new Dictionary<Point, List<Point>>();

        public FreeLineShape()
        {
            BezierInfos = new BezierInfos();
            Stroke = ShapeReferenceInfo.Stroke ?? FreeShapeInfo.FreeStroke;
            StrokeThickness = ShapeReferenceInfo.StrokeThickness > 0.001 ? ShapeReferenceInfo.StrokeThickness : 2;
            ArrowPen = new Pen(Stroke, StrokeThickness);
            IsClosed = false;
            MouseEnter += (s, e) => { Opacity = 0.6 * ShapeCurrentOpacity; };
            MouseLeave += (s, e) => { Opacity = ShapeCurrentOpacity; };
            IsContainArrow = true;
            IsContainText = false;
        }

        public override void RedrawGeometry()
        {
            var geometry = CreateFreeLineGeometry();
            // On a null geometry, the previous BaseGeometry and arrow geometry stay as they were.
            if (geometry == null)
            {
                return;
            }

            BaseGeometry = geometry;
            _arrowGeometry = new StreamGeometry();
            var streamGeometryContext = _arrowGeometry.Open();
            foreach (var pair in _arrowPointsDictionary)
            {
                if (pair.Value == null)
                {
                    continue;
                }

                var start = pair.Key;
                // Each pair draws one unfilled, open wing-tip-wing polyline, so Fill has no
                // visible effect on the arrows. An odd trailing point is ignored.
                for (var i = 0; i + 1 < pair.Value.Count; i += 2)
                {
                    var first = pair.Value[i];
                    var last = pair.Value[i + 1];
                    // The wing points were computed before CreateFreeLineGeometry shifted
                    // KeyPoints, so subtracting OffsetXy puts them in the same space as the
                    // translated curve.
                    streamGeometryContext.BeginFigure(new Point(first.X - OffsetXy.X, first.Y - OffsetXy.Y), false, false);
                    streamGeometryContext.LineTo(new Point(start.X - OffsetXy.X, start.Y - OffsetXy.Y), true, false);
                    streamGeometryContext.LineTo(new Point(last.X - OffsetXy.X, last.Y - OffsetXy.Y), true, true);
                }
            }
            streamGeometryContext.Close();

            SetSize(BaseGeometry.Bounds.Width, BaseGeometry.Bounds.Height);
            InvalidateVisual();
        }

        public override string GetShapePath()
        {
            return BaseGeometry.ToString(CultureInfo.InvariantCulture);
        }

        private Geometry CreateFreeLineGeometry()
        {
            var geometry = GeometryHelper.GetBezierGeometry(KeyPoints.ToList(), BezierInfos, isJudgment: true);
            OffsetXy = new Point();
            if (IsCorrectGeometry(geometry))
            {
                return geometry;
            }

            // Bounds starting at (12,-3) give OffsetXy (12,-3). The curve gets a translate of
            // (-12,3), and every KeyPoint moves by the same amount, so curve and points share one
            // space with the bounds at the origin.
            OffsetXy = new Point(geometry.Bounds.X, geometry.Bounds.Y);
            geometry.Transform = new TranslateTransform(-geometry.Bounds.X, -geometry.Bounds.Y);
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = new Point(KeyPoints[i].X - OffsetXy.X, KeyPoints[i].Y - OffsetXy.Y);
            }

            return geometry;
        }

        private static Boolean IsCorrectGeometry(Geometry geometry)
        {
            return Math.Abs(geometry.Bounds.X) < 0.0001 && Math.Abs(geometry.Bounds.Y) < 0.0001;
        }

        /// <summary>
        /// Arrow points are rebuilt on each refresh. They are keyed by the arrow tip; if start and
        /// end coincide and both have arrows, both arrowheads share one entry.
        /// </summary>
        public override void RefreshKeyPoints()
        {
            _arrowPointsDictionary.Clear();
            var startPoint = KeyPoints.First();
            var endPoint = KeyPoints.Last();
            // The end arrow is added first, so a start arrow at the same tip appends to that list
            // instead of adding a duplicate key.
            if (EndArrow == ArrowType.Arrow)
            {
                Point firstArrowPoint = default, lastArrowPoint = default;
                var preEndPoint = GetEndArrowPoint();
                GetArrowPoints(preEndPoint, endPoint, ref firstArrowPoint, ref lastArrowPoint);
                _arrowPointsDictionary.Add(endPoint, new List<Point> { firstArrowPoint, lastArrowPoint });
            }

            if (StartArrow == ArrowType.Arrow)
            {
                Point firstArrowPoint = default, lastArrowPoint = default;
                var preStartPoint = GetStartArrowPoint();
                GetArrowPoints(preStartPoint, startPoint, ref firstArrowPoint, ref lastArrowPoint);
                if (_arrowPointsDictionary.TryGetValue(startPoint, out var arrowPoints))
                {
                    arrowPoints.AddRange(new[] { firstArrowPoint, lastArrowPoint });
                }
                else
                {
                    _arrowPointsDictionary.Add(startPoint, new List<Point> { firstArrowPoint, lastArrowPoint });
                }
            }

            RedrawGeometry();
        }

        private Point GetStartArrowPoint()
        {
            // A straight first segment aims the arrow from KeyPoints[1]. A Bezier starting at
            // index 0 uses its point at t = 0.05, quadratic or cubic according to the first
            // BezierTypes entry.
            var pre = KeyPoints[1];
            if (BezierInfos.BezierIndexList.Contains(0))
            {
                pre = BezierInfos.BezierTypes.First() == BezierType.Quadratic
                    ? GeometryHelper.GetQuadraticBezierPoint(KeyPoints[0], KeyPoints[1], KeyPoints[2], 0.05)
                    : GeometryHelper.GetCubicBezierPoint(KeyPoints[0], KeyPoints[1], KeyPoints[2], KeyPoints[3], 0.05);
            }

            return pre;
        }

        private Point GetEndArrowPoint()
        {
            var pre = KeyPoints[KeyPoints.Count - 2];
            // A segment starting at Count-3 spans three points to the end and is treated as
            // quadratic; one starting at Count-4 is treated as cubic. The near point is taken at t
            // = 0.95. With the default eight points, index 5 matches, so the quadratic over points
            // 5, 6 and 7 is used.
            if (BezierInfos.BezierIndexList.Contains(KeyPoints.Count - 3))
            {
                pre = GeometryHelper.GetQuadraticBezierPoint(
                    KeyPoints[KeyPoints.Count - 3],
                    KeyPoints[KeyPoints.Count - 2],
                    KeyPoints[KeyPoints.Count - 1], 0.95);
            }
            else if (BezierInfos.BezierIndexList.Contains(KeyPoints.Count - 4))
            {
                pre = GeometryHelper.GetCubicBezierPoint(
                    KeyPoints[KeyPoints.Count - 4],
                    KeyPoints[KeyPoints.Count - 3],
                    KeyPoints[KeyPoints.Count - 2],
                    KeyPoints[KeyPoints.Count - 1], 0.95);
            }

            return pre;
        }

        public void GetVectorOfLine(out Vector startVector, out Vector endVector)
        {
            // Both vectors point outward, from the same near points the arrowheads use towards the
            // end points.
            var preStartPoint = GetStartArrowPoint();
            startVector = KeyPoints[0] - preStartPoint;
            var preEndPoint = GetEndArrowPoint();
            endVector = KeyPoints.Last() - preEndPoint;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A two-point line is also drawn with EnhancePen first, beneath what the base class
            // renders.
            if (KeyPoints.Count == 2)
            {
                drawingContext.DrawGeometry(Fill, EnhancePen, BaseGeometry);
            }

            base.OnRender(drawingContext);
            if (_arrowGeometry != null)
            {
                // The arrows are drawn after the base content, so they sit on top of the curve.
                RefreshArrowPen(ArrowPen);
                drawingContext.DrawGeometry(Fill, ArrowPen, _arrowGeometry);
            }
        }

        /// <inheritdoc />
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // BaseGeometry itself is stored as the path, which SetGeometrySaveInfo parses back
            // into points and segment info.
            var geometry = new CustomGeometry
            {
                GeometryType = ShapeType.ToString(),
                Path = BaseGeometry
            };
            return geometry;
        }

        [Obsolete]
        public override List<Int32> GetControlPoints()
        {
            return BezierInfos.ControlIndex;
        }

        /// <inheritdoc />
        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }

            var result = GeometryHelper.GetKeyPointsFromData(
                ((CustomGeometry)saveInfo.Geometry).Path.Value, out var bezierInfos);
            BezierInfos = bezierInfos;
            KeyPoints = new PointCollection(result);
        }

        [Obsolete]
        public override void SetControlPoints(IList<Int32> points)
        {
            if (points == null)
            {
                return;
            }
            // The list is copied with ToList; a null list leaves ControlIndex unchanged.
            BezierInfos.ControlIndex = points.ToList();
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // Only the points and IsMirror change here; the geometry and the arrows are not
            // rebuilt.
            SetKeypointsSymmetry();
        }

        public override Geometry GetRenderGeometry()
        {
            // Combines the curve and the arrowheads into one geometry. The arrows are left out
            // until RedrawGeometry has built them.
            var renderGeometry = new GeometryGroup();
            renderGeometry.Children.Add(BaseGeometry);
            if (_arrowGeometry != null)
            {
                renderGeometry.Children.Add(_arrowGeometry);
            }

            return renderGeometry;
        }
    }
}
