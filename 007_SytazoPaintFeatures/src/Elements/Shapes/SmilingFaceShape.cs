/*
 * Draws a smiley as an ellipse face, two mirrored elliptical eyes and an open arc for the mouth,
 * all derived from three key points and the curve factor _scaleY1. KeyPoints[0] is both the face
 * centre and its radii, so Size is twice that point. KeyPoints[1] is the left eye and KeyPoints[2]
 * the left end of the mouth; each is mirrored across the vertical centre line. A single control
 * point above or below the mouth bends the arc, and both adjustments are saved as fractions of the
 * height.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Storage.Standard;
using Brush = System.Windows.Media.Brush;
using DashStyle = System.Windows.Media.DashStyle;
using PresetGeometry = Sytazo.Storage.Standard.PresetGeometry;
using Geometry = System.Windows.Media.Geometry;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    class SmilingFaceShape : ShapeBase
    {
        private const double _scaleX = 0.06818181818181818;
        private const double _scaleY = 0.09090909090909091;
        private const double DefaultScaleY1 = 0.19318181818181818;
        private const double DefaultStrokeThickness = 4;
        private const double DefaultMouthScaleY = 0.59;
        /// <summary>
        /// These bound the dragged control point's Y as fractions of Height; with the default
        /// height of 150 they give 88.5 to about 117.5.
        /// </summary>
        private const double MinScaleY1 = 0.59;
        private const double MaxScaleY1 = 0.7831818181818182;

        private EllipseGeometry _faceGeometry;
        private double _scaleY1 = DefaultScaleY1;
        private Pen _mouthPen;
        private PathGeometry _eyeGeometry;
        private StreamGeometry _mouthGeometry;

        public SmilingFaceShape()
        {
            _mouthPen = new Pen(Brushes.White, DefaultStrokeThickness)
            {
                DashStyle = new DashStyle(DashArray, 1),
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            // With these defaults the face is 150 by 150, the eyes sit at x 37.5 and 112.5, and
            // the mouth runs from x 34 to x 116.
            KeyPoints = new PointCollection { new Point(75, 75), new Point(37.5, 54.5), new Point(34, 88.5) };
        }

        public override void RefreshKeyPoints()
        {
            // SetSize ignores its arguments and must run first, because the control point and
            // geometry below read Size.
            SetSize(double.NaN, double.NaN);
            SetTextLocationInfo();
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // The control point sits at mid-width, _scaleY1 of the height away from the mouth
            // line; by default that is 88.5 + 0.193 × 150, about 117.5.
            ControlPoints.Add(0, new Point(Size.Width / 2, KeyPoints[2].Y + _scaleY1 * Size.Height));
        }

        public override void RedrawGeometry()
        {
            _faceGeometry = new EllipseGeometry(KeyPoints[0], KeyPoints[0].X, KeyPoints[0].Y);
            _eyeGeometry = GetEyeGeometry();
            _mouthGeometry = GetMouthGeometry();
            BaseGeometry = ShapeElementHelper.GetCombinedGeometry(new List<Geometry> { _faceGeometry, _eyeGeometry, _mouthGeometry });
            InvalidateVisual();
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            double valueBetweenMinAndMax = ShapeElementHelper.GetValueBetweenMinAndMax(point.Y, Size.Height * MinScaleY1, Size.Height * MaxScaleY1);
            // The mouth ends move opposite to the drag, so mouth Y plus control Y stays constant
            // and the control point lands exactly on the clamped Y. Example with height 150:
            // dragging from 117.5 to 100 moves the mouth from 88.5 to 106, and _scaleY1 becomes
            // (100 - 106) / 150 = -0.04, which puts the control point above the mouth.
            KeyPoints[2] = new Point(KeyPoints[2].X, KeyPoints[2].Y + ControlPoints[index].Y - valueBetweenMinAndMax);
            _scaleY1 = (valueBetweenMinAndMax - KeyPoints[2].Y) / Size.Height;
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        public override string GetShapePath()
        {
            // The mouth is an open stroke, so it is widened with the mouth pen to give an outline,
            // like the closed face and eyes.
            return _faceGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture)
                + _eyeGeometry.GetOutlinedPathGeometry().ToString(System.Globalization.CultureInfo.InvariantCulture)
                + _mouthGeometry.GetWidenedPathGeometry(_mouthPen).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private PathGeometry GetEyeGeometry()
        {
            Point point = new Point(Size.Width - KeyPoints[1].X, KeyPoints[1].Y);
            EllipseGeometry eye1 = new EllipseGeometry(KeyPoints[1], _scaleX * Size.Width, _scaleY * Size.Height);
            EllipseGeometry eye2 = new EllipseGeometry(point, _scaleX * Size.Width, _scaleY * Size.Height);
            return Geometry.Combine(eye1, eye2, GeometryCombineMode.Union,null) as PathGeometry;
        }

        /// <summary>
        /// A negative _scaleY1 puts the control point above the mouth and flips the sweep; its
        /// absolute value is still used as the arc's vertical radius.
        /// </summary>
        private bool IsClockWise => ControlPoints[0].Y < KeyPoints[2].Y;

        private StreamGeometry GetMouthGeometry()
        {
            Point pointEnd = new Point(Size.Width - KeyPoints[2].X, KeyPoints[2].Y);
            // This is half the distance between the mirrored ends; with the defaults it is (116 -
            // 34) / 2 = 41.
            double width = (pointEnd.X - KeyPoints[2].X) / 2;
            StreamGeometry mouth = new StreamGeometry();
            using (StreamGeometryContext context = mouth.Open())
            {
                context.BeginFigure(KeyPoints[2], false, false);
                context.ArcTo(pointEnd, new Size(width, Math.Abs(_scaleY1 * Size.Height)), 0, false, IsClockWise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, false);
                return mouth;
            }
        }

        protected override void SetSize(double width, double height)
        {
            Size = new Size(KeyPoints[0].X * 2, KeyPoints[0].Y * 2);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, _faceGeometry);
            // A stroke that ColorHelper treats as no colour falls back to white for the eyes and
            // mouth.
            var color = ColorHelper.IsNoColor(Stroke?.ToString()) ? Brushes.White : Stroke;
            RefreshPen(_mouthPen);
            SetMouthPen(color);
            drawingContext.DrawGeometry(color, DefaultPen, _eyeGeometry);
            drawingContext.DrawGeometry(color, _mouthPen, _mouthGeometry);
        }

        private void SetMouthPen(Brush brush)
        {
            _mouthPen.DashStyle = new DashStyle(DashArray, 1);
            _mouthPen.Thickness = StrokeThickness < 4 ? 4 : StrokeThickness;
            _mouthPen.Brush = brush;
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry { GeometryType = ShapeType.ToString() };
            // Adjust 0 holds the curve factor, and adjust 1 holds the mouth height as a fraction
            // of Size.Height.
            geometry.Adjusts = new List<AdjustSaveInfo>
            {
                new AdjustSaveInfo { Id = "0", ScaleY = _scaleY1 },
                new AdjustSaveInfo { Id = "1", ScaleY = KeyPoints[2].Y / Size.Height }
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
            if (adjusts.Count > 0)
            {
                _scaleY1 = adjusts[0].ScaleY;
            }
            if (adjusts.Count > 1)
            {
                // This reads the current Size, so Size must already be correct. Missing entries
                // keep their current values, and nothing is redrawn here.
                KeyPoints[2] = new Point(KeyPoints[2].X, adjusts[1].ScaleY * Size.Height);
            }
        }
    }
}
