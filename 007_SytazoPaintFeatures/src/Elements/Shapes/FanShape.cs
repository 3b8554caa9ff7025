/*
 * Draws a pie slice: a filled, closed figure from arc point KeyPoints[0] to the vertex
 * KeyPoints[1], on to arc point KeyPoints[2], then back along an elliptical arc of EllipseSize.
 * Only the two arc points get drag handles. RedrawGeometry must follow any point or EllipseSize
 * change, because it also resets Size, and the save, load and mirror methods measure against Size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 扇形图形。
    /// </summary>
    internal class FanShape : ShapeBase
    {
        public FanShape()
        {
            EllipseSize = new Size(75.0, 75.0);
            KeyPoints = new PointCollection
            {
                new Point(75.0, 0.0),
                new Point(75.0, 75.0),
                new Point(150.0, 75.0)
            };
        }

        #region Properties

        /// <summary>
        /// 椭圆形大小。
        /// </summary>
        public Size EllipseSize { get; set; }

        #endregion


        public override void RedrawGeometry()
        {
            var streamGeometry = new StreamGeometry();
            using (var geometryContext = streamGeometry.Open())
            {
                geometryContext.BeginFigure(KeyPoints[0], true, true);
                geometryContext.LineTo(KeyPoints[1], true, IsSmoothJoin);
                geometryContext.LineTo(KeyPoints[2], true, IsSmoothJoin);
                // With the default points, startVector is (0,-75) and endVector is (75,0), so
                // AngleBetween gives 90. Unmirrored, that makes isLargeArc true, and the clockwise
                // arc from KeyPoints[2] back to KeyPoints[0] sweeps the other 270 degrees.
                var startVector = KeyPoints[0] - KeyPoints[1];
                var endVector = KeyPoints[2] - KeyPoints[1];
                var includeAngle = Vector.AngleBetween(startVector, endVector);
                var isLargeArc = IsMirror ? includeAngle < 0 : includeAngle > 0;
                // Mirroring reverses the sweep, and the large-arc test is inverted to match,
                // because reflecting the points negates the signed angle.
                var sweepDirection = IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;
                geometryContext.ArcTo(KeyPoints[0], EllipseSize, 0, isLargeArc, sweepDirection, true, IsSmoothJoin);
            }

            BaseGeometry = streamGeometry;
            Size = BaseGeometry.Bounds.Size;
            InvalidateVisual();
        }

        public override void RefreshKeyPoints()
        {
            ClearAndSetControlPoints();
            RedrawGeometry();
            SetTextLocationInfo();
        }

        public override void RefreshPointsByGeometryBounds()
        {
            var bounds = BaseGeometry.Bounds;
            // Shifts the points so the bounds' top-left lands on the origin; bounds at (10,-5)
            // move every point by (-10,5). EllipseSize is not touched.
            var offset = new Vector(-bounds.Left, -bounds.Top);
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = KeyPoints[i] + offset;
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // The vertex gets no handle. Handles are keyed by their KeyPoints index, so
            // DrawPreviewGeometry can update both collections with the same index.
            ControlPoints.Add(0, KeyPoints[0]);
            ControlPoints.Add(2, KeyPoints[2]);
        }

        public override void DrawPreviewGeometry(Int32 index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }
            // The raw pointer position is not stored. The helper derives the new point from the
            // pointer, the vertex and EllipseSize.
            var newPoint = GetNewControlPoint(point);
            KeyPoints[index] = newPoint;
            ControlPoints[index] = newPoint;
            RedrawGeometry();
        }

        private Point GetNewControlPoint(Point point)
        {
            return ShapeElementHelper.GetLineAndEllipseInteractionPoint(point, KeyPoints[1],
                new Size(EllipseSize.Width, EllipseSize.Height));
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            // Stores the three points and the ellipse size as fractions of Size, Ids 0 to 3. With
            // 150 by 150 bounds, KeyPoints[0] at (75,0) becomes 0.5 and 0, and the 75 by 75
            // ellipse becomes 0.5 and 0.5.
            var geometry = new PresetGeometry
            {
                GeometryType = ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo
                    {
                        Id = "0",
                        ScaleX = KeyPoints[0].X / Size.Width,
                        ScaleY = KeyPoints[0].Y / Size.Height
                    },
                    new AdjustSaveInfo
                    {
                        Id = "1",
                        ScaleX = KeyPoints[1].X / Size.Width,
                        ScaleY = KeyPoints[1].Y / Size.Height
                    },
                    new AdjustSaveInfo
                    {
                        Id = "2",
                        ScaleX = KeyPoints[2].X / Size.Width,
                        ScaleY = KeyPoints[2].Y / Size.Height
                    },
                    new AdjustSaveInfo
                    {
                        Id = "3",
                        ScaleX = EllipseSize.Width / Size.Width,
                        ScaleY = EllipseSize.Height / Size.Height
                    }
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            // Entries are read by list position, not by Id, and multiplied by the current Size, so
            // Size must already hold the restored bounds. Missing trailing entries keep their
            // current values, and no redraw happens here.
            var adjusts = (saveInfo.Geometry as PresetGeometry)?.Adjusts;
            if (adjusts == null)
            {
                return;
            }

            if (adjusts.Count > 0)
            {
                KeyPoints[0] = new Point(Size.Width * adjusts[0].ScaleX, Size.Height * adjusts[0].ScaleY);
            }

            if (adjusts.Count > 1)
            {
                KeyPoints[1] = new Point(Size.Width * adjusts[1].ScaleX, Size.Height * adjusts[1].ScaleY);
            }

            if (adjusts.Count > 2)
            {
                KeyPoints[2] = new Point(Size.Width * adjusts[2].ScaleX, Size.Height * adjusts[2].ScaleY);
            }

            if (adjusts.Count > 3)
            {
                EllipseSize = new Size(Size.Width * adjusts[3].ScaleX, Size.Height * adjusts[3].ScaleY);
            }
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            // Reflects X across Size.Width, so the default KeyPoints[2] at (150,75) becomes
            // (0,75). Y values and EllipseSize stay unchanged.
            KeyPoints[0] = new Point(Size.Width - KeyPoints[0].X, KeyPoints[0].Y);
            KeyPoints[1] = new Point(Size.Width - KeyPoints[1].X, KeyPoints[1].Y);
            KeyPoints[2] = new Point(Size.Width - KeyPoints[2].X, KeyPoints[2].Y);
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
