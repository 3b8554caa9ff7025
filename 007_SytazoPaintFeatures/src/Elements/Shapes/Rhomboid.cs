/*
 * Parallelogram with one handle on its top-left corner. Dragging slides that corner along the top
 * edge and moves the bottom-right corner by the same amount in from the right, which keeps both
 * slants equal. The top-left offset is saved as a fraction of the width and restored into both
 * corners.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class Rhomboid : ShapeBase
    {
        public Rhomboid()
        {
            // Corners run clockwise from the top-left. The handle changes only the top-left and
            // bottom-right x values.
            KeyPoints = new PointCollection
            {
                new Point(50, 0), new Point(200, 0), new Point(150, 150), new Point(0, 150)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            return new TextEditorLocationInfoSetResult()
            {
                Width = 0.6 * size.Width,
                Margin = new Thickness(),
                ContainerMargin = new Thickness()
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
            {
                return;
            }
            // Clamps x to the range 0 through Width - 1. Example with width 200: dragging to 80
            // puts the top-left corner at (80, 0) and the bottom-right at (120, 150), while
            // dragging to -10 pins the corner at x 0.
            var x = point.X;
            if (x < 0)
            {
                x = 0;
            }
            else if (x > Size.Width - 1)
            {
                x = Size.Width - 1;
            }
            var upperPoint = new Point(x, 0);
            KeyPoints[0] = upperPoint;
            KeyPoints[2] = new Point(Size.Width - x, KeyPoints[2].Y);
            ControlPoints[index] = upperPoint;
            RedrawGeometry();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var result = new Sytazo.Storage.Standard.PresetGeometry()
            {
                GeometryType = ShapeType.ToString()
            };

            var adjusts = new List<Sytazo.Storage.Standard.AdjustSaveInfo>(1)
            {
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "0",
                    ScaleX =  KeyPoints[0].X / Size.Width
                }
            };

            result.Adjusts = adjusts;
            return result;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }
            var saveItemInfos = ((Sytazo.Storage.Standard.PresetGeometry)saveInfo.Geometry).Adjusts;
            if (saveItemInfos == null)
            {
                return;
            }
            var scaleX = saveItemInfos[0].ScaleX;

            // The bottom-right corner is rebuilt at 1 - scaleX of the width; for example, 0.25 at
            // width 200 gives x 150. Nothing is redrawn here.
            KeyPoints[0] = new Point(scaleX * Size.Width, KeyPoints[0].Y);
            KeyPoints[2] = new Point((1 - scaleX) * Size.Width, KeyPoints[2].Y);
        }

        public override void SetSymmetry()
        {
            // Flips the mirror flag and the key points, then redraws before control point 0 is
            // reset from the new first key point.
            IsMirror = !IsMirror;
            SetKeypointsSymmetry();
            RedrawGeometry();
            ClearAndSetControlPoints();
        }
    }
}
