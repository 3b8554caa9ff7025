/*
 * Rectangle that can carry an optional dashed mark: a two-segment polyline through three control
 * points placed as fractions of the shape's Size. Without the mark, it defers to the base shape
 * for geometry, saving and path output. With HasMark set, RedrawGeometry builds the polyline into
 * _lines and folds two matching segments into BaseGeometry. OnRender then draws the rectangle and
 * the dashed line separately, and dragging, mirroring and saving work on the fractions in _scaleX
 * and _scaleY. HasMark must be set before SetGeometrySaveInfo for those fractions to be restored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using DashStyle = System.Windows.Media.DashStyle;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class RectangleShape : ShapeBase
    {
        private bool _hasMark;

        public bool HasMark
        {
            get => _hasMark;
            // Setting HasMark, to either value, also resets the corners to a 150 by 100 rectangle.
            set
            {
                _hasMark = value;
                KeyPoints = new PointCollection
                {
                    new Point(0, 0),
                    new Point(150, 0),
                    new Point(150, 100),
                    new Point(0, 100)
                };
            }
        }

        /// <summary>
        /// _scaleX and _scaleY hold control points 1 to 3 as fractions of Size, with array slot i
        /// holding control point i+1. With a 150 by 150 Size, the defaults place them at (0,
        /// 18.75), (-23.33, 18.75) and (-50, 165), which lies left of and below the rectangle.
        /// </summary>
        private readonly double[] _scaleX = new[]
        {
            0.0,
            -28 / 180.0,
            -60 / 180.0
        };

        private readonly double[] _scaleY = new[]
        {
            1 / 8.0,
            1 / 8.0,
            1.1
        };

        private StreamGeometry _lines;
        private readonly Pen _linePen;

        public RectangleShape()
        {
            // The dashed pen is created once; its brush, thickness and dashes are refreshed on
            // every render.
            _linePen = new Pen(GetStroke(), GetThickness())
            {
                DashStyle = new DashStyle(DashArray, 1),
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };

            Size = new Size(150, 150);
            KeyPoints = new PointCollection
            {
                new Point(0, 0), new Point(150, 0), new Point(150, 150), new Point(0, 150)
            };
        }

        private double GetThickness()
        {
            // A thickness within 0.001 of zero counts as 1.
            return Math.Abs(StrokeThickness) < 0.001 ? 1 : StrokeThickness;
        }

        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            double GetSize()
            {
                // Example: a width of 175 gives val1 = 150, which is not below 20, so the editor
                // width is 155. A width of 14 gives val1 = 12, which is used as is.
                var val1 = 150 / 175.0 * size.Width;
                return val1 < 20 ? val1 : (size.Width - 20);
            }

            return new TextEditorLocationInfoSetResult()
            {
                Width = GetSize(),
                Margin = new Thickness(),
                ContainerMargin = new Thickness()
            };
        }

        private Brush GetStroke()
        {
            // Falls back to Fill when ColorHelper reports the stroke as white or as having no
            // color.
            if (!ColorHelper.IsWhiteColor(Stroke?.ToString()) && !ColorHelper.IsNoColor(Stroke?.ToString()))
            {
                return Stroke;
            }
            return Fill;
        }

        public override void RedrawGeometry()
        {
            base.RedrawGeometry();
            if (_hasMark)
            {
                _lines = new StreamGeometry();
                // Builds one open figure from control point 1 through 2 to 3; it is filled-flagged
                // but not closed.
                using (var ctx = _lines.Open())
                {
                    ctx.BeginFigure(ControlPoints[1], true, false);
                    ctx.LineTo(ControlPoints[2], true, IsSmoothJoin);
                    ctx.LineTo(ControlPoints[3], true, IsSmoothJoin);
                }

                // The same two segments are grouped with the rectangle into BaseGeometry, so the
                // shape's geometry includes the mark.
                var g1 = new LineGeometry(ControlPoints[1], ControlPoints[2]);
                var g2 = new LineGeometry(ControlPoints[2], ControlPoints[3]);
                var gg1 = new GeometryGroup
                {
                    Children = new GeometryCollection(2)
                    {
                        g1,
                        g2
                    }
                };
                var gg2 = new GeometryGroup()
                {
                    Children = new GeometryCollection(2)
                    {
                        gg1,
                        BaseGeometry
                    }
                };
                BaseGeometry = gg2;
                InvalidateVisual();
            }
        }

        public override string GetShapePath()
        {
            if (HasMark)
            {
                // The rectangle is outlined as is. The mark is widened with the dashed pen, so its
                // thickness and dashes become part of the path text. Both parts use invariant
                // culture number formatting.
                return BaseGeometry.GetOutlinedPathGeometry().ToString(CultureInfo.InvariantCulture) + _lines.GetWidenedPathGeometry(_linePen).ToString(CultureInfo.InvariantCulture);
            }
            return base.GetShapePath();
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
            {
                return;
            }
            // Control point keys start at 1, so key index maps to array slot index - 1. The stored
            // fraction is what survives the next ClearAndSetControlPoints, mirror or save.
            ControlPoints[index] = point;
            _scaleX[index - 1] = point.X / Size.Width;
            _scaleY[index - 1] = point.Y / Size.Height;
            RedrawGeometry();
        }

        protected override void ClearAndSetControlPoints()
        {
            // Without the mark, the control points are left untouched.
            if (_hasMark)
            {
                ControlPoints.Clear();
                ControlPoints.Add(1, new Point(Size.Width * _scaleX[0], Size.Height * _scaleY[0]));
                ControlPoints.Add(2, new Point(Size.Width * _scaleX[1], Size.Height * _scaleY[1]));
                ControlPoints.Add(3, new Point(Size.Width * _scaleX[2], Size.Height * _scaleY[2]));
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // When a mark has been built, drawing takes two passes. The rectangle is drawn first
            // with the corrected thickness, then the dashed mark with a transparent fill using the
            // refreshed line pen.
            if (_lines != null)
            {
                var newPen = DefaultPen.Clone();
                RefreshPen(newPen);
                newPen.Thickness = GetThickness();

                drawingContext.DrawGeometry(Fill, newPen, BaseGeometry);
                RefreshPen(_linePen);
                _linePen.Brush = GetStroke();
                _linePen.Thickness = GetThickness();
                _linePen.DashStyle = new DashStyle(DashArray, 1);
                drawingContext.DrawGeometry(Brushes.Transparent, _linePen, _lines);
            }
            else
            {
                var newPen = DefaultPen.Clone();
                RefreshPen(newPen);
                newPen.Thickness = StrokeThickness;
                drawingContext.DrawGeometry(Fill, newPen, BaseGeometry);
            }
        }

        public override void SetSymmetry()
        {
            IsMirror = !IsMirror;
            for (var i = 0; i < _scaleX.Length; i++)
            {
                // Mirrors the fractions across the width: 0 becomes 1, and -28/180 becomes about
                // 1.156, which moves the mark to the right side. The rectangle corners are not
                // changed.
                _scaleX[i] = 1 - _scaleX[i];
            }
            ClearAndSetControlPoints();
            RedrawGeometry();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            if (_hasMark)
            {
                // This branch saves only the three mark fractions, without the base save info.
                var result = new Sytazo.Storage.Standard.PresetGeometry()
                {
                    GeometryType = ShapeType.ToString()
                };
                var adjusts = new List<Sytazo.Storage.Standard.AdjustSaveInfo>
                {
                    new Sytazo.Storage.Standard.AdjustSaveInfo()
                    {
                        Id = "0",
                        ScaleX = _scaleX[0],
                        ScaleY = _scaleY[0]
                    },
                    new Sytazo.Storage.Standard.AdjustSaveInfo()
                    {
                        Id = "1",
                        ScaleX = _scaleX[1],
                        ScaleY = _scaleY[1]
                    },
                    new Sytazo.Storage.Standard.AdjustSaveInfo()
                    {
                        Id = "2",
                        ScaleX = _scaleX[2],
                        ScaleY = _scaleY[2]
                    }
                };
                result.Adjusts = adjusts;
                return result;
            }
            return base.GetGeometrySaveInfo();
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            if (_hasMark)
            {
                // Entries are applied by position, and missing ones keep their current fractions.
                // The base restore runs in both cases.
                var saveItemInfos = (saveInfo.Geometry as Sytazo.Storage.Standard.PresetGeometry)?.Adjusts;
                if (saveItemInfos == null)
                {
                    return;
                }
                if (saveItemInfos.Count > 0)
                {
                    _scaleX[0] = saveItemInfos[0].ScaleX;
                    _scaleY[0] = saveItemInfos[0].ScaleY;
                }
                if (saveItemInfos.Count > 1)
                {
                    _scaleX[1] = saveItemInfos[1].ScaleX;
                    _scaleY[1] = saveItemInfos[1].ScaleY;
                }
                if (saveItemInfos.Count > 2)
                {
                    _scaleX[2] = saveItemInfos[2].ScaleX;
                    _scaleY[2] = saveItemInfos[2].ScaleY;
                }
            }
            base.SetGeometrySaveInfo(saveInfo);
        }
    }
}
