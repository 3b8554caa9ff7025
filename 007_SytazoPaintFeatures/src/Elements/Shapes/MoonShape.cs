/*
 * Draws a crescent by subtracting one ellipse from another and lets the user reshape it with a
 * single horizontal handle. KeyPoints holds, in order, the handle, the center of the visible
 * ellipse and the center of the cut-out ellipse, while CenterCircleSize and InvisibleCircleSize
 * hold their radii. A drag moves the handle, then resizes and shifts the cut-out so that its far
 * edge stays put, and RedrawGeometry rebuilds the shape and its Size. Saving stores every point
 * and radius as a fraction of Size, so restoring needs the final Size set first and a redraw
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public class MoonShape : ShapeBase
    {
        private const double DefaultRadius = 75;
        /// <summary>
        /// These are the clamp factors for the handle: 38/75 ≈ 0.507 and 75/50 = 1.5. With the
        /// default visible center x of 75, the unmirrored handle stays between 38 and 112.5.
        /// </summary>
        private const double MinScaleX = 38d / 75;
        private const double MaxScaleX = 75d / 50;
        /// <summary>
        /// The default handle x equals the cut-out center x minus its radius (124.03 - 65.97 =
        /// 58.06), so the handle starts on the near edge of the cut-out.
        /// </summary>
        private const double DefaultOffsetX = 58.06;
        private const double DefaultInvisibleCircleX = 124.03;

        public Size InvisibleCircleSize { get; set; }
        public Size CenterCircleSize { get; set; }

        /// <summary>
        /// _width is the shape width from the last redraw outside a drag. Mirrored clamping
        /// measures from it, so it is left unchanged while a drag resizes the shape.
        /// </summary>
        private double _width;
        private bool _isDrawPreview;

        public MoonShape()
        {
            InvisibleCircleSize = new Size(65.97, 65.97);
            CenterCircleSize = new Size(DefaultRadius, DefaultRadius);
            KeyPoints = new PointCollection
            {
                new Point(DefaultOffsetX, DefaultRadius),
                new Point(DefaultRadius, DefaultRadius),
                new Point(DefaultInvisibleCircleX, DefaultRadius)
            };
        }

        public override void RedrawGeometry()
        {
            // EllipseGeometry takes radii, so each Size here is a pair of radii rather than a
            // diameter. The result is the visible ellipse minus the cut-out.
            var g1 = new EllipseGeometry(KeyPoints[1], CenterCircleSize.Width, CenterCircleSize.Height);
            var g2 = new EllipseGeometry(KeyPoints[2], InvisibleCircleSize.Width, InvisibleCircleSize.Height);
            var g = Geometry.Combine(g1, g2, GeometryCombineMode.Exclude, null);
            BaseGeometry = g;
            // Size follows the bounds of the combined geometry, so it changes as the cut-out
            // moves.
            Size = BaseGeometry.Bounds.Size;
            if (!_isDrawPreview)
            {
                _width = Size.Width;
            }
            InvalidateVisual();
        }

        protected override void ClearAndSetControlPoints()
        {
            ControlPoints.Clear();
            // Only the handle is exposed, as control point 0. The two centers move only through
            // the drag math below.
            ControlPoints.Add(0, KeyPoints[0]);
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }
            _isDrawPreview = true;
            // Unmirrored, the handle ranges from 0.507 to 1.5 times the visible center x.
            // Mirrored, the range is measured back from the saved width by those factors of the
            // visible radius.
            var minX = IsMirror ? _width - MaxScaleX * CenterCircleSize.Width : MinScaleX * KeyPoints[1].X;
            var maxX = IsMirror ? _width - MinScaleX * CenterCircleSize.Width : KeyPoints[1].X * MaxScaleX;
            var x = point.X;
            x = x < minX ? minX : (x > maxX ? maxX : x);
            // Example, unmirrored: dragging the handle from 58.06 to 78.06 gives a deltaX of 10.
            // The cut-out radius drops to 55.97 and its center moves to 134.03, so its near edge
            // lands on 78.06 and its far edge stays at 190. Mirrored, the radius grows instead,
            // which pins the near edge and moves the far edge by the full drag.
            var deltaX = (x - KeyPoints[0].X) / 2;
            KeyPoints[0] = new Point(x, KeyPoints[0].Y);
            // Height changes in the same proportion as width, which keeps the cut-out's aspect
            // ratio.
            var ratioY2X = InvisibleCircleSize.Height / InvisibleCircleSize.Width;
            var width = IsMirror ? InvisibleCircleSize.Width + deltaX : InvisibleCircleSize.Width - deltaX;
            var height = IsMirror ? (InvisibleCircleSize.Height + deltaX * ratioY2X) : (InvisibleCircleSize.Height - deltaX * ratioY2X);
            InvisibleCircleSize = new Size(width, height);
            KeyPoints[2] = new Point(KeyPoints[2].X + deltaX, KeyPoints[2].Y);
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        public override void RefreshKeyPoints()
        {
            ClearAndSetControlPoints();
            RedrawGeometry();
            SetTextLocationInfo();
        }

        public override void RefreshPointsByGeometryBounds()
        {
            // Leaves drag mode so that the next redraw records _width again.
            _isDrawPreview = false;
            var b = BaseGeometry.Bounds;
            // Shifts every point so the geometry's bounds start at the origin, then rebuilds.
            var offsetVector = new Vector(-b.Left, -b.Top);
            for (int i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] += offsetVector;
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var result = new Sytazo.Storage.Standard.PresetGeometry()
            {
                GeometryType = ShapeType.ToString()
            };
            // Entries are read back by position, not by Id. This order (handle, visible center,
            // cut-out center, cut-out radii, visible radii) must match SetGeometrySaveInfo.
            var ds = new List<Sytazo.Storage.Standard.AdjustSaveInfo>
            {
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "0",
                    ScaleX = KeyPoints[0].X / Size.Width,
                    ScaleY = KeyPoints[0].Y / Size.Height
                },
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "1",
                    ScaleX = KeyPoints[1].X / Size.Width,
                    ScaleY = KeyPoints[1].Y / Size.Height
                },
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "2",
                    ScaleX = KeyPoints[2].X / Size.Width,
                    ScaleY = KeyPoints[2].Y / Size.Height
                },
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "3",
                    ScaleX = InvisibleCircleSize.Width / Size.Width,
                    ScaleY = InvisibleCircleSize.Height / Size.Height
                },
                new Sytazo.Storage.Standard.AdjustSaveInfo()
                {
                    Id = "4",
                    ScaleX = CenterCircleSize.Width / Size.Width,
                    ScaleY = CenterCircleSize.Height / Size.Height
                }
            };

            result.Adjusts = ds;
            return result;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var saveItemInfos = (saveInfo.Geometry as Sytazo.Storage.Standard.PresetGeometry)?.Adjusts;
            if (saveItemInfos == null)
            {
                return;
            }
            // Each value is a fraction of the current Size, so that Size must already be the
            // restored one. Missing trailing entries keep their current values, and nothing is
            // redrawn here.
            if (saveItemInfos.Count > 0)
            {
                KeyPoints[0] = new Point(saveItemInfos[0].ScaleX * Size.Width, saveItemInfos[0].ScaleY * Size.Height);
            }
            if (saveItemInfos.Count > 1)
            {
                KeyPoints[1] = new Point(saveItemInfos[1].ScaleX * Size.Width, saveItemInfos[1].ScaleY * Size.Height);
            }
            if (saveItemInfos.Count > 2)
            {
                KeyPoints[2] = new Point(saveItemInfos[2].ScaleX * Size.Width, saveItemInfos[2].ScaleY * Size.Height);
            }
            if (saveItemInfos.Count > 3)
            {
                InvisibleCircleSize = new Size(saveItemInfos[3].ScaleX * Size.Width, saveItemInfos[3].ScaleY * Size.Height);
            }
            if (saveItemInfos.Count > 4)
            {
                CenterCircleSize = new Size(saveItemInfos[4].ScaleX * Size.Width, saveItemInfos[4].ScaleY * Size.Height);
            }
        }

        public override void SetSymmetry()
        {
            // Reflects each point across the width; for example, x 58.06 in a width of 150 becomes
            // 91.94. The radii are unchanged.
            IsMirror = !IsMirror;
            for (var i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = new Point(Size.Width - KeyPoints[i].X, KeyPoints[i].Y);
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }
    }
}
