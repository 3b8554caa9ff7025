/*
 * Defines an isosceles triangle and a right triangle whose top vertex, KeyPoints[0], is the one
 * draggable handle. Dragging keeps that vertex on the top edge within the width. Saving stores its
 * x as a fraction of the width, and loading multiplies that fraction by the current width.
 * Mirroring reflects the vertex across the width. After each change the geometry, handle and text
 * box are rebuilt. RightTriangleShape differs only in its starting points and text box placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class TriangleShape : ShapeBase
    {
        public TriangleShape()
        {
            // 150/√3 ≈ 86.6 puts the apex at (86.6,0) over a base 173.2 wide at height 150, giving
            // an equilateral triangle.
            double middle = 150 / Math.Pow(3, 0.5);
            KeyPoints = new PointCollection
            {
                new Point(middle, 0),
                new Point(middle * 2, 150),
                new Point(0, 150)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // The text box is half the width and starts one sixth of the height down. Its
            // container is centred on the apex, so a width of 173.2 with the apex at 86.6 gives a
            // left margin of 0.
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.5 * size.Width,
                Margin = new Thickness(0, 0.6 / 3.6 * size.Height, 0, 0),
                ContainerMargin = new Thickness(KeyPoints.First().X - size.Width / 2, 0, 0, 0)
            };
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(0, KeyPoints.First());
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
                return;

            // x is clamped to [0, Width] and y is forced to 0. For example, with width 150 a point
            // at x −20 puts the apex at (0,0).
            double realX = point.X;
            if (point.X < 0) realX = 0;
            else if (point.X > Size.Width) realX = Size.Width;

            var p = new Point(realX, 0);
            KeyPoints[index] = p;
            ControlPoints[index] = p;
            // The geometry is redrawn before the text box is placed, so the text follows the new
            // apex.
            RedrawGeometry();
            SetTextLocationInfo();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            PresetGeometry presetGeometry = new PresetGeometry();
            presetGeometry.GeometryType = ShapeType.ToString();
            presetGeometry.Adjusts = new List<AdjustSaveInfo>(1)
            {
                new()
                {
                    Id = "0",
                    ScaleX = ControlPoints[0].X / Size.Width
                }
            };
            return presetGeometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
                return;

            // The direct cast throws InvalidCastException if Geometry is any other type.
            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null)
                return;
            KeyPoints[0] = new Point(adjusts[0].ScaleX * Size.Width, KeyPoints[0].Y);
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // The apex is reflected across the width, so with width 150 an apex at x 20 moves to
            // 130.
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            RedrawGeometry();
            ClearAndSetControlPoints();
            SetTextLocationInfo();
        }
    }

    /// <summary>
    /// The apex starts above the right-angle corner at (0,0). Dragging, saving and loading are
    /// inherited, so the apex can slide along the top edge, and mirroring moves it to x = Width.
    /// </summary>
    internal class RightTriangleShape : TriangleShape
    {
        public RightTriangleShape()
        {
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(150, 150),
                new Point(0, 150)
            };
        }


        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // The text box is 0.4 of the width, starts one third of the height down and is centred
            // on the apex.
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.4 * size.Width,
                Margin = new Thickness(0, 0.5 / 1.5 * size.Height, 0, 0),
                ContainerMargin = new Thickness(KeyPoints[0].X - size.Width / 2, 0, 0, 0)
            };
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(0, KeyPoints.First());
        }


        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            RedrawGeometry();
            ClearAndSetControlPoints();
            SetTextLocationInfo();
        }
    }
}
