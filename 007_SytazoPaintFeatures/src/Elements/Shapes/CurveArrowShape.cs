/*
 * Draws a curved arrow as an eleven-point closed outline: a body rising from the bottom edge,
 * bending through two arcs into a head that points at the right edge, or the left when IsMirror is
 * set. GetAllPoints rebuilds _allPoints from Size, MinValue and the head-length and body-width
 * fractions in _scaleX; RefreshOwnPoints and SetSymmetry call it, and RedrawGeometry and
 * ClearAndSetControlPoints read _allPoints, so one of those must run first. Dragging handle 1 or 7
 * edits points in place and updates the matching fraction so a later rebuild agrees.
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
    internal class CurveArrowShape : ShapeBase
    {
        private static readonly Size DefaultSize = new Size(120, 120);
        /// <summary>
        /// Half the head height as a fixed fraction of MinValue, 30 / 120 = 0.25; only the two
        /// _scaleX entries are adjustable.
        /// </summary>
        private static readonly double ScaleY = 30.0 / DefaultSize.Height;
        /// <summary>
        /// Entry 0 is head length and entry 1 body width, each a fraction of MinValue starting at
        /// 0.25; the array is readonly but drags and loading rewrite its entries.
        /// </summary>
        private readonly double[] _scaleX;
        private const double DefaultRadius = 60;
        private List<Point> _allPoints;
        #region Public Methods
        public CurveArrowShape()
        {
            this._scaleX = new double[] { 30.0 / DefaultSize.Width, 30.0 / DefaultSize.Height };
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(0, 120),
                new Point(120, 0)
            };
        }

        public override void RedrawGeometry()
        {
            // Inner bend radii are the horizontal and vertical gaps between points 5 and 6, so
            // they shrink as the body widens; the outer bend uses DefaultRadius scaled by MinValue
            // / 120.
            var ellipseSize = new Size(Math.Abs(_allPoints[5].X - _allPoints[6].X), Math.Abs(_allPoints[5].Y - _allPoints[6].Y));
            var defaultSize = new Size(DefaultRadius * MinValue / DefaultSize.Width, DefaultRadius * MinValue / DefaultSize.Height);
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(_allPoints[0], true, true);//起始点
                context.LineTo(_allPoints[1], true, this.IsSmoothJoin);//直线
                context.LineTo(_allPoints[2], true, this.IsSmoothJoin);//直线
                context.LineTo(_allPoints[3], true, this.IsSmoothJoin);//直线
                context.LineTo(_allPoints[4], true, this.IsSmoothJoin);//直线
                context.LineTo(_allPoints[5], true, this.IsSmoothJoin);//直线
                // The two arcs sweep opposite ways and both flip when mirrored, so the bend keeps
                // its shape after reflection.
                context.ArcTo(_allPoints[6], ellipseSize, 0, false, IsMirror ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, this.IsSmoothJoin);//圆弧
                context.LineTo(_allPoints[7], true, this.IsSmoothJoin);//直线
                context.LineTo(_allPoints[8], true, this.IsSmoothJoin);//直线
                context.LineTo(_allPoints[9], true, this.IsSmoothJoin);//直线
                context.ArcTo(_allPoints[10], defaultSize, 0, false, IsMirror ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, this.IsSmoothJoin);//圆弧
            }
            this.BaseGeometry = geometry;
            this.InvalidateVisual();
        }

        protected override void RefreshOwnPoints(double offsetx, double offsety)
        {
            _allPoints = GetAllPoints();
        }

        private List<Point> GetAllPoints()
        {
            var arrowHeadX = this.Size.Width - MinValue * this._scaleX[0];
            var arrowHeadHalfY = MinValue * ScaleY;
            var arrowBodyWidth = MinValue * this._scaleX[1];
            if (IsMirror)
            {
                return GetAllSymmetryPoints(arrowHeadX, arrowHeadHalfY, arrowBodyWidth);
            }
            else
            {
                return GetAllPoints(arrowHeadX, arrowHeadHalfY, arrowBodyWidth);
            }
        }
        /// <summary>
        /// With Size 120 by 120, MinValue 120 and both fractions 0.25: head x 90, half head height
        /// 30, body width 30, giving (90,15), (90,0), tip (120,30), (90,60), (90,45), (60,45),
        /// (30,75), (30,120), (0,120), (0,75), (60,15).
        /// </summary>
        private List<Point> GetAllPoints(double arrowHeadX, double arrowHeadHalfY, double arrowBodyWidth)
        {
            return new List<Point>
            {
                new Point(arrowHeadX, arrowHeadHalfY - (arrowBodyWidth / 2)),
                new Point(arrowHeadX, 0),
                new Point(this.Size.Width, arrowHeadHalfY),
                new Point(arrowHeadX, arrowHeadHalfY * 2),
                new Point(arrowHeadX, arrowHeadHalfY + (arrowBodyWidth / 2)),
                new Point(DefaultRadius * MinValue / DefaultSize.Width, arrowHeadHalfY + (arrowBodyWidth / 2)),
                new Point(arrowBodyWidth, arrowHeadHalfY - (arrowBodyWidth / 2) + DefaultRadius * MinValue / DefaultSize.Height),
                new Point(arrowBodyWidth, this.Size.Height),
                new Point(0, this.Size.Height),
                new Point(0, arrowHeadHalfY - (arrowBodyWidth / 2) + DefaultRadius * MinValue / DefaultSize.Height),
                new Point(DefaultRadius * MinValue / DefaultSize.Width, arrowHeadHalfY - (arrowBodyWidth / 2))
            };
        }
        /// <summary>
        /// Each x becomes Size.Width minus x in the same order, so handle indexes 1 and 7 keep
        /// their meaning.
        /// </summary>
        private List<Point> GetAllSymmetryPoints(double arrowHeadX, double arrowHeadHalfY, double arrowBodyWidth)
        {
            var points = new List<Point>
            {
                new Point(this.Size.Width - arrowHeadX, arrowHeadHalfY - (arrowBodyWidth / 2)),
                new Point(this.Size.Width - arrowHeadX, 0),
                new Point(this.Size.Width - this.Size.Width, arrowHeadHalfY),
                new Point(this.Size.Width - arrowHeadX, arrowHeadHalfY * 2),
                new Point(this.Size.Width - arrowHeadX, arrowHeadHalfY + (arrowBodyWidth / 2)),
                new Point(this.Size.Width - DefaultRadius * MinValue / DefaultSize.Width, arrowHeadHalfY + (arrowBodyWidth / 2)),
                new Point(this.Size.Width - arrowBodyWidth, arrowHeadHalfY - (arrowBodyWidth / 2) + DefaultRadius * MinValue / DefaultSize.Height),
                new Point(this.Size.Width - arrowBodyWidth, this.Size.Height),
                new Point(this.Size.Width - 0, this.Size.Height),
                new Point(this.Size.Width - 0, arrowHeadHalfY - (arrowBodyWidth / 2) + DefaultRadius * MinValue / DefaultSize.Height),
                new Point(this.Size.Width - DefaultRadius * MinValue / DefaultSize.Width, arrowHeadHalfY - (arrowBodyWidth / 2))
            };

            return points;
        }

        protected override void ClearAndSetControlPoints()
        {
            this.ControlPoints.Clear();
            // Handle keys are indexes into _allPoints: 1 is the head's top corner, 7 the body's
            // inner bottom corner.
            this.ControlPoints.Add(1, _allPoints[1]);
            this.ControlPoints.Add(7, _allPoints[7]);
        }
        public override void DrawPreviewGeometry(int index, Point point)
        {
            // Example bounds on width 120 with MinValue 120, unmirrored: the head corner x lies in
            // 60..120 and the body corner x in 0.5..60.
            var valueMin = IsMirror ? 0 : this.Size.Width - MinValue * 0.5;
            var valueMax = IsMirror ? MinValue * 0.5 : this.Size.Width;
            var bodyValueMin = IsMirror ? this.Size.Width - MinValue * 0.5 : 0.5;
            var bodyValueMax = IsMirror ? this.Size.Width : MinValue * 0.5;
            if (index == 1)
            {
                var pointX = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, valueMin, valueMax);

                // The whole head-base column (points 0, 1, 3, 4) moves; head length is measured
                // from the head's edge, so x 100 gives (120 - 100) / 120 ≈ 0.167.
                _allPoints[0] = new Point(pointX, _allPoints[0].Y);
                _allPoints[1] = new Point(pointX, _allPoints[1].Y);
                _allPoints[3] = new Point(pointX, _allPoints[3].Y);
                _allPoints[4] = new Point(pointX, _allPoints[4].Y);
                _scaleX[0] = IsMirror ? pointX / MinValue : (this.Size.Width - pointX) / MinValue;
            }
            else if (index == 7)
            {
                var pointX = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, bodyValueMin, bodyValueMax);
                // Each long side of the body moves by half the width change, keeping the body
                // centered; mirrored, width grows as x falls, hence the sign flip. Example
                // unmirrored: x 30 to 40 gives offset 5, points 4 and 5 drop to y 50, points 0, 9
                // and 10 rise by 5, point 6 becomes (40, 70), matching GetAllPoints for body width
                // 40.
                var offset = IsMirror ? -(pointX - _allPoints[7].X) / 2 : (pointX - _allPoints[7].X) / 2;
                _allPoints[7] = new Point(pointX, _allPoints[7].Y);
                _allPoints[4] = new Point(_allPoints[4].X, _allPoints[4].Y + offset);
                _allPoints[0] = new Point(_allPoints[0].X, _allPoints[0].Y - offset);
                _allPoints[5] = new Point(_allPoints[5].X, _allPoints[5].Y + offset);
                _allPoints[6] = new Point(pointX, _allPoints[6].Y - offset);
                _allPoints[9] = new Point(_allPoints[9].X, _allPoints[9].Y - offset);
                _allPoints[10] = new Point(_allPoints[10].X, _allPoints[10].Y - offset);
                _scaleX[1] = IsMirror ? (this.Size.Width - pointX) / MinValue : pointX / MinValue;
            }

            this.ClearAndSetControlPoints();
            this.RedrawGeometry();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = this.ShapeType.ToString(),
                Adjusts = new List<AdjustSaveInfo>(2)
                {
                    new AdjustSaveInfo
                    {
                        // Only ScaleX is written; the fixed head-height fraction is not saved.
                        Id = "1",
                        ScaleX = _scaleX[0],
                    },
                    new AdjustSaveInfo
                    {
                        Id = "2",
                        ScaleX = _scaleX[1],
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
            // Two entries are expected, head then body, and _allPoints is not rebuilt here.
            _scaleX[0] = adjusts[0].ScaleX;
            _scaleX[1] = adjusts[1].ScaleX;
        }

        public override void SetSymmetry()
        {
            this.IsMirror = !this.IsMirror;
            // The fractions measure from each orientation's own edge, so the same values rebuild a
            // correct mirrored outline.
            _allPoints = GetAllPoints();
            ClearAndSetControlPoints();
            this.RedrawGeometry();
        }
        #endregion
    }
}
