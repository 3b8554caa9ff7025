/*
 * Trapezoid with a single handle on its top-left corner. Dragging keeps the top edge centered by
 * moving the top-right corner in step, and the top-left offset is saved as a fraction of the
 * width.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class Trapezoid : ShapeBase
    {
        public Trapezoid()
        {
            // The top edge runs from 50 to 150, above a bottom edge from 0 to 200.
            KeyPoints = new PointCollection
            {
                new Point(50, 0), new Point(150, 0), new Point(200, 150), new Point(0, 150)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            return new TextEditorLocationInfoSetResult()
            {
                Width = 0.6 * size.Width
            };
        }

        protected override void ClearAndSetControlPoints()
        {
            // The only handle is control point 0, the top-left corner.
            ControlPoints.Clear();
            ControlPoints.Add(0, KeyPoints.First());
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }
            // Clamps x to the range 0 through half the width. Example with width 200: dragging to
            // 30 gives a top edge from 30 to 170. Dragging to 150 stops at 100, where both top
            // corners meet and the outline becomes a triangle.
            var x = point.X;
            if (x < 0)
            {
                x = 0;
            }
            else if (x > Size.Width / 2)
            {
                x = Size.Width / 2;
            }
            var upperPoint = new Point(x, 0);
            KeyPoints[0] = upperPoint;
            KeyPoints[1] = new Point(Size.Width - x, 0);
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

            // The top-right corner is rebuilt at 1 - scaleX of the width, which keeps the top edge
            // centered. Neither y changes, and nothing is redrawn here.
            KeyPoints[0] = new Point(scaleX * Size.Width, KeyPoints[0].Y);
            KeyPoints[1] = new Point((1 - scaleX) * Size.Width, KeyPoints[1].Y);
        }
    }
}
