/*
 * Draws a speech bubble: an ellipse filling CircleWidth by CircleHeight, joined with a triangular
 * tail whose tip is kept as fractions of that size in _scaleX and _scaleY. RedrawGeometry builds
 * the tail from the tip and two base points from GetTrianglePoints, unites it with the ellipse,
 * then resizes, which refreshes the text area through the SetSize override. Dragging, saving,
 * loading and mirroring all act on the same two fractions, so the tail follows later resizes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using PresetGeometry = Sytazo.Storage.Standard.PresetGeometry;
using AdjustSaveInfo = Sytazo.Storage.Standard.AdjustSaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class CircleBubbleShape : ShapeBase
    {
        public double CircleWidth { get; set; }

        public double CircleHeight { get; set; }

        /// <summary>
        /// With the default 150 by 100 size these fractions put the tip at (15, 113), left of
        /// center and below the ellipse's bottom at y 100.
        /// </summary>
        private double _scaleX = 0.1;
        private double _scaleY = 1.13;
        private bool _isHorizon = true;

        public CircleBubbleShape()
        {
            CircleWidth = 150;
            CircleHeight = 100;
            this.ClearAndSetControlPoints();
            this.RedrawGeometry();
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // The text editor gets 60 percent of the shape width, e.g. 90 for a width of 150.
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.6 * size.Width,
            };
        }

        public sealed override void RedrawGeometry()
        {
            // 绘制泡泡
            var circlePoint = new Point(_scaleX*CircleWidth, _scaleY*CircleHeight);
            double horizon = CircleWidth / 2, vertical = CircleHeight / 2;
            var ellipseGeometry = new EllipseGeometry(new Point(horizon, vertical), horizon, vertical);
            var bubbleGeometry = new StreamGeometry();
            this.GetTrianglePoints(circlePoint, out var trianglePoint1, out var trianglePoint2);
            using (var context = bubbleGeometry.Open())
            {
                context.BeginFigure(circlePoint, true, true);
                context.LineTo(trianglePoint1, true, this.IsSmoothJoin);
                context.LineTo(trianglePoint2, true, this.IsSmoothJoin);
            }
            // The union turns tail and ellipse into one area, so the ellipse edge inside the tail
            // is not stroked.
            var combinedGeometry = Geometry.Combine(ellipseGeometry, bubbleGeometry, GeometryCombineMode.Union, null);
            this.BaseGeometry = combinedGeometry;
            this.InvalidateVisual();
            this.SetSize(CircleWidth, CircleHeight);
        }

        /// <summary>
        /// The tail base is a segment through the ellipse center, perpendicular to the
        /// center-to-tip direction, each end a third of the smaller side from the center. For 150
        /// by 100 with the tip at (15, 113), the direction (-60, 63) has length 87 and the offset
        /// is 33.3, giving ends near (99.1, 73.0) and (50.9, 27.0). The tip must not sit on the
        /// center, because the direction is divided by that distance.
        /// </summary>
        private void GetTrianglePoints(Point bubblePoint, out Point trianglePoint1, out Point trianglePoint2)
        {
            var centerPoint = new Point(CircleWidth/2, CircleHeight/2);
            var bubbleVector = bubblePoint - centerPoint;
            double vectorLength = Math.Pow((bubbleVector.X * bubbleVector.X + bubbleVector.Y * bubbleVector.Y), 0.5);
            var verticalVector = new Vector(bubbleVector.Y / vectorLength, -bubbleVector.X  / vectorLength);
            var vector = new Vector(-bubbleVector.Y / vectorLength, bubbleVector.X / vectorLength);
            double trianglePointVectorLengthTimes = Math.Min(CircleWidth, CircleHeight) * 3 / 9;
            trianglePoint1 = centerPoint + verticalVector * trianglePointVectorLengthTimes;
            trianglePoint2 = centerPoint + vector * trianglePointVectorLengthTimes;
        }

        protected override void SetSize(double width, double height)
        {
            base.SetSize(width, height);
            this.SetTextLocationInfo();
        }
        protected sealed override void ClearAndSetControlPoints()
        {
            this.ControlPoints.Clear();
            this.ControlPoints.Add(0, new Point(_scaleX*CircleWidth, _scaleY*CircleHeight));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index != 0)
                return;
            _isHorizon = true;
            // Storing the tip relative to the current size lets it move with the shape; a drag to
            // (75, 130) on 150 by 100 stores 0.5 and 1.3.
            _scaleX = point.X / CircleWidth;
            _scaleY = point.Y / CircleHeight;
            var leftPoint = new Point(this.CircleWidth / 4, this.CircleHeight / 2);
            var rightPoint = new Point(this.CircleWidth * 3 / 4, this.CircleHeight / 2);
            var leftVector = leftPoint - point;
            var rightVector = rightPoint - point;
            var horizonVector = new Vector(1, 0);
            double leftAngle = Math.Abs(Vector.AngleBetween(leftVector, horizonVector));
            double rightAngle = Math.Abs(Vector.AngleBetween(rightVector, horizonVector));
            if (leftAngle < 20 || leftAngle > 160 || rightAngle < 20 || rightAngle > 160)
                _isHorizon = false;
            this.ControlPoints[index] = point;
            this.RedrawGeometry();
        }
        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = this.ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>(1)
                {
                    new AdjustSaveInfo
                    {
                        // One adjust entry holds both tip fractions, and SetGeometrySaveInfo reads
                        // it back from index 0.
                        Id = "0",
                        ScaleX = _scaleX,
                        ScaleY = _scaleY
                    }
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
                return;
            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null)
                return;
            _scaleX = adjusts[0].ScaleX;
            _scaleY = adjusts[0].ScaleY;
            // Size comes from the saved shape rather than the adjust, and nothing here redraws, so
            // the values show on the next RedrawGeometry.
            this.CircleHeight = saveInfo.Height;
            this.CircleWidth = saveInfo.Width;
        }

        public override void SetSymmetry()
        {
            this.IsMirror = !this.IsMirror;
            // The tip is reflected across the vertical center line: 0.1 becomes 0.9, moving it
            // from x 15 to x 135 on a width of 150, while the vertical fraction stays.
            this._scaleX = 1 - this._scaleX;
            this.RedrawGeometry();
            this.ClearAndSetControlPoints();
        }
    }
}
