/*
 * Builds a star whose key points alternate between outer tips at even indices and inner corners at
 * odd indices, laid out around a centre at radius 75. StarCount must be at least 5, and changing
 * it rebuilds every point from scratch. The last inner corner is the single control point:
 * dragging it slides along its ray from the centre, and every other inner corner moves by the same
 * fraction, either toward the centre or toward the straight edge between its neighbouring tips.
 * The control point and the count are saved as adjustments and replayed through the same path on
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage.Standard;
using Thickness = System.Windows.Thickness;
using Geometry = Sytazo.Storage.Standard.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public class StarShape : ShapeBase
    {
        private const double DefaultRadius = 75;
        /// <summary>
        /// The validate callback rejects values under 5. The changed callback regenerates the
        /// default points, discarding any dragged inner corners.
        /// </summary>
        public static readonly DependencyProperty StarCountProperty =
            DependencyProperty.Register(nameof(StarCount), typeof(int), typeof(StarShape),
                new PropertyMetadata(5, StarCountChanged), StarCountChangedCallback);

        public int StarCount
        {
            get => (int)GetValue(StarCountProperty);
            set => SetValue(StarCountProperty, value);
        }

        public StarShape()
        {
            CreateStarPoints(new Point(DefaultRadius, DefaultRadius), (int)DefaultRadius);
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // The text box takes a third of the width and sits a sixth of the height down from the
            // top.
            return new TextEditorLocationInfoSetResult
            {
                Width = size.Width / 3,
                Margin = new Thickness(0, size.Height / 6, 0, 0),
                ContainerMargin = default
            };
        }

        private void CreateStarPoints(Point center, int radius)
        {
            Point[] points = new Point[StarCount * 2];
            // Point 0 is the top tip. Point 1 starts half a step (180/n degrees) further round and
            // is then pulled in to the inner radius.
            points[0] = new Point(center.X, center.Y - radius);
            points[1] = RotateTheta(points[0], center, 180.0 / StarCount);
            // The inner radius is R·sin(π/10)/sin(7π/10) whatever StarCount is; for R = 75 it is
            // about 28.6.
            double r = (radius * Math.Sin(Math.PI / 10)) / Math.Sin(Math.PI * 7 / 10);
            points[1].X = center.X + r * (points[1].X - center.X) / radius; ;
            points[1].Y = center.Y + r * (points[1].Y - center.Y) / radius; ;
            for (int i = 1; i < StarCount; i++)
            {
                points[2 * i] = RotateTheta(points[2 * (i - 1)], center, 360.0 / StarCount);
                points[2 * i + 1] = RotateTheta(points[2 * i - 1], center, 360.0 / StarCount);
            }
            // Inner corners are then pushed out by a factor of 1.2 from the centre, so 28.6
            // becomes about 34.4.
            for (int i = 1; i <= StarCount; i++)
            {
                Vector a1 = points[2 * i - 1] - center;
                a1 *= 1.2;

                points[2 * i - 1] = a1 + center;
            }
            KeyPoints = new PointCollection(points.ToList());
        }

        /// <summary>
        /// Rotates pt about center by theta degrees. Because y points down, positive angles turn
        /// clockwise on screen; for example, (75, 0) rotated by 36° about (75, 75) gives about
        /// (119.1, 14.3).
        /// </summary>
        private Point RotateTheta(Point pt, Point center, double theta)
        {
            double x = center.X + (pt.X - center.X) * Math.Cos((theta * Math.PI) / 180)
                        - (pt.Y - center.Y) * Math.Sin((theta * Math.PI) / 180);
            double y = center.Y + (pt.X - center.X) * Math.Sin((theta * Math.PI) / 180)
                        + (pt.Y - center.Y) * Math.Cos((theta * Math.PI) / 180);
            return new Point(x, y);
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // The control point is keyed by index 2n-1, the last inner corner, which lies just
            // left of the top tip at 360 - 180/n degrees.
            ControlPoints.Add(StarCount * 2 - 1, KeyPoints.Last());
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // 1、获取预览点 2、计算控制点
            var shapeCenter = new Point(Size.Width / 2, Size.Height / 2);
            // 顶部顶点
            var topVertex = GetEndPoint(shapeCenter, KeyPoints.Last(), KeyPoints[KeyPoints.Count - 2], KeyPoints[0]);
            // 预览点大于顶部顶点
            double min = topVertex.Y;
            // The lower bound is where the corner would sit on a straight edge, and the upper
            // bound keeps the control point half a unit above the centre.
            double max = Size.Height / 2 - 0.5; // 稍微往上一点点
            // pointMoved.Y 移动后的预览点
            double pointY = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, min, max);

            // 根据移动后的预览点 得到对应控制点（预览点大于顶部顶点时 ，预览点与控制点应在一条直线上）
            var xyVector = shapeCenter - KeyPoints.Last();
            // Projects the clamped Y onto the line through the centre and the last inner corner,
            // so the control point only slides along that ray.
            double pointX = shapeCenter.X - ((shapeCenter.Y - pointY) / xyVector.Y) * xyVector.X;
            Point controlPoint = new Point(pointX, pointY);
            // 根据控制点 得到所有顶点
            var points = GetAllPointsByControlPoint(controlPoint);
            KeyPoints = points;
        }

        /// <summary>
        /// 根据控制点得到所有顶点
        /// </summary>
        private PointCollection GetAllPointsByControlPoint(Point controlPoint)
        {
            // 1、计算比例 2、根据比例得到所有顶点
            Vector point1ToConPoint;
            double proportion;
            Point shapeCenter = new Point(Size.Width / 2, Size.Height / 2);
            Point topVertex = GetEndPoint(shapeCenter, KeyPoints.Last(), KeyPoints[KeyPoints.Count - 2], KeyPoints[0]);

            // 1、计算比例
            bool biggerThanTopVertex = controlPoint.X > KeyPoints.Last().X;
            // The last corner lies left of the centre, so a larger X means the drag went inward.
            if (biggerThanTopVertex)
            {
                if (Math.Abs((shapeCenter - KeyPoints.Last()).Length) > 0.001)
                {
                    // This is the fraction of the way to the centre. For example, moving 17.2 of
                    // 34.4 gives 0.5, and every inner corner then moves halfway to the centre; a
                    // near-zero length yields 0.
                    proportion = (controlPoint - KeyPoints.Last()).Length / (shapeCenter - KeyPoints.Last()).Length;
                }
                else
                {
                    proportion = 0;
                }
            }
            else
            {
                if (Math.Abs((KeyPoints.Last() - topVertex).Length) > 0.001)
                {
                    // This is the fraction of the way outward, measured against the distance to
                    // the edge point from GetEndPoint.
                    proportion = (controlPoint - KeyPoints.Last()).Length / (KeyPoints.Last() - topVertex).Length;
                }
                else
                {
                    proportion = 0;
                }
            }
            var points = KeyPoints.CloneCurrentValue();
            // 2、根据比例得到所有顶点
            for (int i = 0; i < StarCount - 1; i++)
            {
                Vector vectorTemp;
                Vector deltaMove;
                if (biggerThanTopVertex)
                {
                    point1ToConPoint = shapeCenter - points[i * 2 + 1];
                    if (Math.Abs(proportion) > 0.001)
                    {
                        // Dividing by 1/proportion multiplies by it; the 0.001 guard avoids
                        // dividing by zero.
                        deltaMove = Vector.Divide(point1ToConPoint, 1.0 / proportion);
                    }
                    else
                    {
                        deltaMove = new Vector(0, 0);
                    }
                }
                else
                {
                    vectorTemp = GetEndPoint(shapeCenter, points[i * 2 + 1], points[i * 2], points[i * 2 + 2]) - points[i * 2 + 1];
                    if (Math.Abs(proportion) > 0.001)
                    {
                        deltaMove = Vector.Divide(vectorTemp, 1.0 / proportion);
                    }
                    else
                    {
                        deltaMove = new Vector(0, 0);
                    }
                }
                // 移动的距离
                points[i * 2 + 1] = new Point(points[i * 2 + 1].X + deltaMove.X, points[i * 2 + 1].Y + deltaMove.Y);
            }
            points[points.Count - 1] = controlPoint;
            return points;
        }

        private Point GetEndPoint(Point center, Point point2, Point point3, Point point4)
        {
            // Finds where the ray from center through point2 meets the line through point3 and
            // point4. h is the centre's distance to that line, and dividing it by the sine of the
            // angle between the ray and the line gives the distance along the ray.
            var pointA = center - point3;
            var pointB = point4 - point3;
            double angle = Vector.AngleBetween(pointB, pointA);
            double h = pointA.Length * Math.Sin(angle * Math.PI / 180);
            var pointC = point2 - center;

            double angleMove = Vector.AngleBetween(pointC, pointB);
            double lengthMove = h / Math.Sin(angleMove * Math.PI / 180);
            pointC.Normalize();
            return center + lengthMove * pointC;
        }

        public override Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry { GeometryType = ShapeType.ToString() };
            // Adjust 0 stores the control point as fractions of Size, and adjust 1 stores the
            // count in ScaleX. This reads ControlPoints, so ClearAndSetControlPoints must have run
            // first.
            geometry.Adjusts = new List<AdjustSaveInfo>
            {
                new AdjustSaveInfo { Id = "0", ScaleX = ControlPoints[StarCount * 2 - 1].X / Size.Width, ScaleY = ControlPoints[StarCount * 2 - 1].Y / Size.Height },
                new AdjustSaveInfo { Id = "1", ScaleX = StarCount }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(Sytazo.Paint.Features.Storage.SaveInfo.ShapeSaveInfo saveInfo)
        {
            var adjusts = ((PresetGeometry)saveInfo.Geometry)?.Adjusts;
            if (adjusts == null)
            {
                return;
            }
            else if (adjusts.Count == 1)
            {
                // A lone adjustment is read as a count when it rounds to 5 or more, and otherwise
                // as control-point fractions.
                if (Convert.ToInt32(adjusts[0].ScaleX) >= 5)
                {
                    StarCount = (int)adjusts[0].ScaleX;
                }
                else
                {
                    SetPoints(adjusts[0].ScaleX, adjusts[0].ScaleY);
                }
            }
            else if (adjusts.Count > 1)
            {
                // The count is set first because its change callback rebuilds the default points,
                // which SetPoints then adjusts.
                StarCount = (int)adjusts[1].ScaleX;
                SetPoints(adjusts[0].ScaleX, adjusts[0].ScaleY);
            }
        }

        private void SetPoints(double scaleX, double scaleY)
        {
            Point controlPoint = new Point(Size.Width * scaleX, Size.Height * scaleY);
            var points = GetAllPointsByControlPoint(controlPoint);
            KeyPoints = points;
        }

        private static bool StarCountChangedCallback(object value)
        {
            return (int)value >= 5;
        }

        private static void StarCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is StarShape star))
            {
                return;
            }
            star.StarCount = (int)e.NewValue;
            star.CreateStarPoints(new Point(DefaultRadius, DefaultRadius), (int)DefaultRadius);
        }
    }
}
