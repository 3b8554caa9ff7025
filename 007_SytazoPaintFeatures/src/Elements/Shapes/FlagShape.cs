/*
 * Draws a flag on a pole from seven KeyPoints: indices 0, 1, 5 and 6 outline the pole, and 2, 3
 * and 4 form the cloth, with 3 as its tip. The tip is the only handle. Dragging it moves the whole
 * cloth vertically, and the text editor placement is derived from the cloth points. Only the tip's
 * Y is saved and restored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Storage.Standard;
using Thickness = System.Windows.Thickness;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 旗帜图形。
    /// </summary>
    internal class FlagShape : ShapeBase
    {
        public FlagShape()
        {
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(5, 0),
                new Point(5, 5),
                new Point(70, 35),
                new Point(5, 65),
                new Point(5, 180),
                new Point(0, 180)
            };
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size shapeSize)
        {
            // With the default points and a shape height of 180, containerLeft is 5 - 65/4 =
            // -11.25, Width is about 43.33, and the top Margin is (35 - 90) * 2 = -110.
            var containerLeft = KeyPoints[1].X - KeyPoints[0].X -
                                (KeyPoints[3].X - KeyPoints[2].X) / 4;
            return new TextEditorLocationInfoSetResult
            {
                Width = Math.Abs((KeyPoints[3].X - KeyPoints[2].X) / 3 * 2),
                Margin = new Thickness(0, (KeyPoints[3].Y - shapeSize.Height / 2) * 2, 0, 0),
                ContainerMargin = IsMirror ? new Thickness(containerLeft + 10, 0, 0, 0) : new Thickness(containerLeft * 2, 0, 0, 0)
            };
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            ControlPoints.Add(3, KeyPoints[3]);
        }

        public override void DrawPreviewGeometry(Int32 index, Point point)
        {
            // The neighbours at index-1 and index+1 move with the dragged point by the same Y
            // offset. The offset is clamped so the upper Y stays at least 0, or else the lower Y
            // stays at most Size.Height. For example, KeyPoints[2].Y of 5 with a drag of -10
            // limits the offset to -5. X is ignored.
            var movePointOffsetY = point.Y - ControlPoints[index].Y;
            if (KeyPoints[index - 1].Y + movePointOffsetY < 0)
            {
                movePointOffsetY = -KeyPoints[index - 1].Y;
            }
            else if (KeyPoints[index + 1].Y + movePointOffsetY > Size.Height)
            {
                movePointOffsetY = Size.Height - KeyPoints[index + 1].Y;
            }

            KeyPoints[index - 1] = new Point(KeyPoints[index - 1].X, KeyPoints[index - 1].Y + movePointOffsetY);
            KeyPoints[index + 1] = new Point(KeyPoints[index + 1].X, KeyPoints[index + 1].Y + movePointOffsetY);
            KeyPoints[index] = new Point(KeyPoints[index].X, KeyPoints[index].Y + movePointOffsetY);
            ControlPoints[index] = KeyPoints[index];
            RedrawGeometry();
            SetTextLocationInfo();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString()
            };

            // The tip's Y is kept as a fraction of Size.Height, so 35 in a height of 180 gives
            // about 0.194.
            var adjusts = new List<AdjustSaveInfo>(1)
            {
                new AdjustSaveInfo
                {
                    Id = "3",
                    ScaleY = KeyPoints[3].Y / Size.Height
                }
            };
            geometry.Adjusts = adjusts;
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (saveInfo.Geometry == null)
            {
                return;
            }

            var children = new[] { 2, 3, 4 };
            var adjusts = ((PresetGeometry)saveInfo.Geometry).Adjusts;
            if (adjusts == null)
            {
                return;
            }

            // The first adjust is used whatever its Id. The gap between its scaled Y and the
            // current tip Y shifts points 2, 3 and 4 together, so the cloth keeps its shape.
            var points = adjusts[0].ScaleY * Size.Height - KeyPoints[3].Y;
            foreach (var i in children)
            {
                KeyPoints[i] = new Point(KeyPoints[i].X, KeyPoints[i].Y + points);
            }
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // Text location is refreshed because the container margin depends on IsMirror.
            SetKeypointsSymmetry();
            ClearAndSetControlPoints();
            RedrawGeometry();
            SetTextLocationInfo();
        }
    }
}
