/*
 * Draws a sun made of a centre disc and eight triangular rays inside the shape's size, and lets
 * one handle change the disc's radius. RedrawGeometry builds each ray from one tip returned by
 * GetOuterPoints and two base points returned by GetInnerPoints. It then adds the disc and
 * replaces BaseGeometry. The only adjustable state is _scaleX, the disc radius as a fraction of
 * the size. DrawPreviewGeometry sets it from the dragged handle, and the save methods store and
 * restore it through the adjust with Id "0".
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class SunShape : ShapeBase
    {
        /// <summary>
        /// These bounds clamp _scaleX only while dragging. At the maximum, adding DefaultScale puts
        /// the ray bases at 0.44 of the size, which is still inside the ray tips at half the size.
        /// </summary>
        private const double MinScaleX = 0.06;
        private const double MaxScaleX = 0.38666666666666666;
        /// <summary>
        /// This gap is added to _scaleX so the ray bases sit just outside the disc. For a shape 150
        /// wide with _scaleX 0.3, the disc radius is 45 and the bases lie at radius 53.
        /// </summary>
        private const double DefaultScale = 0.05333333333333334;
        private double _scaleX = 0.3;

        public SunShape()
        {
            // KeyPoints[1] is the sun's centre and is the only key point the geometry methods
            // read.
            KeyPoints = new PointCollection { new Point(0, 0), new Point(75, 75), new Point(150, 150) };
        }

        public override void RedrawGeometry()
        {
            var geometryGroup = new GeometryGroup();
            var outerPoints = GetOuterPoints();
            var innerPoints = GetInnerPoints();
            // The radii scale with width and height separately, so a non-square size gives an
            // ellipse rather than a circle.
            var centerEllipse = new EllipseGeometry(KeyPoints[1], _scaleX * Size.Width, _scaleX * Size.Height);

            // There are 8 tips and 16 base points. i advances one tip and j advances two base
            // points, so ray k joins tip k to base points 2k and 2k+1.
            for (int i = 0, j = 0;
                i < outerPoints.Count && j < innerPoints.Count;
                i++, j += 2)
            {
                var streamGeometry = GetTriangleGeometry(outerPoints[i], innerPoints[j], innerPoints[j + 1],
                    IsSmoothJoin);
                geometryGroup.Children.Add(streamGeometry);
            }

            geometryGroup.Children.Add(centerEllipse);
            BaseGeometry = geometryGroup;
            InvalidateVisual();
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // The handle sits on the disc's left edge at centre height. DrawPreviewGeometry turns
            // its x back into _scaleX.
            ControlPoints.Add(1, new Point(KeyPoints[1].X - Size.Width * _scaleX, KeyPoints[1].Y));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            // For example, with centre x 75 and width 150, dragging to x 30 gives 0.3. Dragging
            // right of the centre gives a negative value, which the clamp raises to MinScaleX.
            double x = (KeyPoints[1].X - point.X) / Size.Width;
            _scaleX = ShapeElementHelper.GetValueBetweenMinAndMax(x, MinScaleX, MaxScaleX);
            // The index argument is not read. The handle is moved before redrawing so that it
            // matches the new radius.
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        private static StreamGeometry GetTriangleGeometry(Point top, Point bottomLeft, Point bottomRight,
            bool isSmoothJoin)
        {
            var streamGeometry = new StreamGeometry();
            // Returning inside the using block still disposes the context first, which finishes
            // the figure before the caller gets the geometry.
            using (StreamGeometryContext stream = streamGeometry.Open())
            {
                // The figure is filled and closed, so the side from bottomRight back to top needs
                // no LineTo.
                stream.BeginFigure(top, true, true);
                stream.LineTo(bottomLeft, true, isSmoothJoin);
                stream.LineTo(bottomRight, true, isSmoothJoin);
                return streamGeometry;
            }
        }

        private List<Point> GetOuterPoints()
        {
            var keyPoint = new Point(KeyPoints[1].X, KeyPoints[1].Y);
            // Both branches produce the same point on the ellipse through the centre coordinates:
            // (cx(1+cos45°), cy(1−sin45°)). For centre (75,75) this is about (128.03, 21.97), the
            // upper-right tip.
            double length = keyPoint.X > keyPoint.Y ? keyPoint.X : keyPoint.Y;
            double width = keyPoint.X < keyPoint.Y ? keyPoint.X : keyPoint.Y;
            Point outerPoint45;
            if (keyPoint.X < keyPoint.Y)
                outerPoint45 = new Point(width * Math.Sin(Math.PI * 0.75) + width,
                    length * Math.Cos(Math.PI * 0.75) + length);
            else
                outerPoint45 = new Point(length * Math.Cos(Math.PI * 0.25) + length,
                    -width * Math.Sin(Math.PI * 0.25) + width);

            var outerPoints = new List<Point>();
            // Tips run clockwise on screen: top, upper-right, right, lower-right, bottom,
            // lower-left, left, upper-left. The diagonal tips are mirrored with Size minus
            // outerPoint45, so they are symmetric only when the centre lies at half the size.
            outerPoints.Add(new Point(KeyPoints[1].X, 0));
            outerPoints.Add(outerPoint45);
            outerPoints.Add(new Point(Size.Width, KeyPoints[1].Y));
            outerPoints.Add(new Point(outerPoint45.X, Size.Height - outerPoint45.Y));
            outerPoints.Add(new Point(KeyPoints[1].X, Size.Height));
            outerPoints.Add(new Point(Size.Width - outerPoint45.X, Size.Height - outerPoint45.Y));
            outerPoints.Add(new Point(0, KeyPoints[1].Y));
            outerPoints.Add(new Point(Size.Width - outerPoint45.X, outerPoint45.Y));
            return outerPoints;
        }

        private List<Point> GetInnerPoints()
        {
            var innerPoints = new List<Point>();
            var keyPoint2 = new Point((_scaleX + DefaultScale) * Size.Width, (_scaleX + DefaultScale) * Size.Height);
            double length2 = keyPoint2.X > keyPoint2.Y ? keyPoint2.X : keyPoint2.Y;
            double width2 = keyPoint2.X < keyPoint2.Y ? keyPoint2.X : keyPoint2.Y;
            // Both branches place the same six points on an ellipse with x radius keyPoint2.X and
            // y radius keyPoint2.Y. Only the roles of sine and cosine swap. The points sit at
            // 105°, 75°, 60°, 30°, 15° and −15°, counterclockwise from the right with y flipped
            // for the screen.
            if (keyPoint2.X >= keyPoint2.Y)
            {
                innerPoints.Add(new Point(length2 * Math.Cos(Math.PI * 7 / 12) + KeyPoints[1].X,
                    -width2 * Math.Sin(Math.PI * 7 / 12) + KeyPoints[1].Y));
                innerPoints.Add(new Point(length2 * Math.Cos(Math.PI * 5 / 12) + KeyPoints[1].X,
                    -width2 * Math.Sin(Math.PI * 5 / 12) + KeyPoints[1].Y));
                innerPoints.Add(new Point(length2 * Math.Cos(Math.PI / 3) + KeyPoints[1].X,
                    -width2 * Math.Sin(Math.PI / 3) + KeyPoints[1].Y));
                innerPoints.Add(new Point(length2 * Math.Cos(Math.PI / 6) + KeyPoints[1].X,
                    -width2 * Math.Sin(Math.PI / 6) + KeyPoints[1].Y));
                innerPoints.Add(new Point(length2 * Math.Cos(Math.PI / 12) + KeyPoints[1].X,
                    -width2 * Math.Sin(Math.PI / 12) + KeyPoints[1].Y));
                innerPoints.Add(new Point(length2 * Math.Cos(-Math.PI / 12) + KeyPoints[1].X,
                    -width2 * Math.Sin(-Math.PI / 12) + KeyPoints[1].Y));
            }
            else
            {
                innerPoints.Add(new Point(width2 * Math.Sin(Math.PI * 13 / 12) + KeyPoints[1].X,
                    length2 * Math.Cos(Math.PI * 13 / 12) + KeyPoints[1].Y));
                innerPoints.Add(new Point(width2 * Math.Sin(Math.PI * 11 / 12) + KeyPoints[1].X,
                    length2 * Math.Cos(Math.PI * 11 / 12) + KeyPoints[1].Y));
                innerPoints.Add(new Point(width2 * Math.Sin(Math.PI * 5 / 6) + KeyPoints[1].X,
                    length2 * Math.Cos(Math.PI * 5 / 6) + KeyPoints[1].Y));
                innerPoints.Add(new Point(width2 * Math.Sin(Math.PI * 2 / 3) + KeyPoints[1].X,
                    length2 * Math.Cos(Math.PI * 2 / 3) + KeyPoints[1].Y));
                innerPoints.Add(new Point(width2 * Math.Sin(Math.PI * 7 / 12) + KeyPoints[1].X,
                    length2 * Math.Cos(Math.PI * 7 / 12) + KeyPoints[1].Y));
                innerPoints.Add(new Point(width2 * Math.Sin(Math.PI * 5 / 12) + KeyPoints[1].X,
                    length2 * Math.Cos(Math.PI * 5 / 12) + KeyPoints[1].Y));
            }

            // The six computed points give the bases of the top, upper-right and right rays. The
            // other ten come from flipping across Size.Height and Size.Width, listed in the same
            // clockwise pairs as the tips.
            var tmp = new List<Point>();
            foreach (var point in innerPoints)
                tmp.Add(point);
            tmp.Add(new Point(innerPoints[3].X, Size.Height - innerPoints[3].Y));
            tmp.Add(new Point(innerPoints[2].X, Size.Height - innerPoints[2].Y));
            tmp.Add(new Point(innerPoints[1].X, Size.Height - innerPoints[1].Y));
            tmp.Add(new Point(innerPoints[0].X, Size.Height - innerPoints[0].Y));

            tmp.Add(new Point(Size.Width - innerPoints[3].X, Size.Height - innerPoints[3].Y));
            tmp.Add(new Point(Size.Width - innerPoints[2].X, Size.Height - innerPoints[2].Y));
            // Flipping points 5 and 4, in that order, keeps the left ray's base pair ordered like
            // the others.
            tmp.Add(new Point(Size.Width - innerPoints[5].X, innerPoints[5].Y));
            tmp.Add(new Point(Size.Width - innerPoints[4].X, innerPoints[4].Y));
            tmp.Add(new Point(Size.Width - innerPoints[3].X, innerPoints[3].Y));
            tmp.Add(new Point(Size.Width - innerPoints[2].X, innerPoints[2].Y));
            return tmp;
        }


        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // Only _scaleX is written. The centre and size are not part of this adjust.
            return new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>(1)
                {
                    new()
                    {
                        Id = "0",
                        ScaleX = _scaleX
                    }
                }
            };
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // A geometry that is not a PresetGeometry, or has no adjusts, leaves _scaleX
            // unchanged. A restored value is neither clamped nor redrawn here.
            var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
            if (adjusts == null)
                return;
            if (adjusts.Count > 0)
                _scaleX = adjusts[0].ScaleX;
        }
    }
}
