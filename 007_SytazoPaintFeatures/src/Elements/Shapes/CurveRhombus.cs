/*
 * Draws a rectangle whose top-left and bottom-right corners share one radius and the other two
 * corners another, each radius a fraction in _scaleX times MinValue. The outline starts and its
 * first straight edge ends at the two top-edge control points, so ClearAndSetControlPoints must
 * run before RedrawGeometry; dragging a handle updates the control point and its fraction
 * together. Mirroring swaps the fractions, moving the rounding to the other diagonal.
 */
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;
using PresetGeometry = Sytazo.Storage.Standard.PresetGeometry;
using AdjustSaveInfo = Sytazo.Storage.Standard.AdjustSaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class CurveRhombus : ShapeBase
    {
        #region Private Variables
        private double _cornerWidth0;
        private double _cornerWidth1;
        /// <summary>
        /// By default only the top-left and bottom-right corners are rounded; the other pair starts
        /// square.
        /// </summary>
        private readonly double[] _scaleX = {0.2, 0};
        #endregion
        
        #region Public Methods
        public CurveRhombus()
        {
            KeyPoints = new PointCollection
            {
                new Point(0, 0),
                new Point(150, 0),
                new Point(0, 150),
            };
        }
        
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            // Example: width 150 gives 128.6, which is at least 20, so the width becomes 130;
            // width 21 gives 18, which is kept.
            double textWidth = 0.8571428571428571 * size.Width;
            if (textWidth >= 20)
                textWidth = size.Width - 20;

            return new TextEditorLocationInfoSetResult
            {
                Width = textWidth,
            };
        }

        public override void RedrawGeometry()
        {
            // Radii are recomputed here, but the first two points come from ControlPoints, so both
            // must have been set from the same fractions.
            _cornerWidth0 = MinValue * _scaleX[0];
            _cornerWidth1 = MinValue * _scaleX[1];
            var roundPoints = GetRoundPoints();
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(ControlPoints[0], true, true);
                context.LineTo(ControlPoints[1], true, this.IsSmoothJoin);
                // A zero radius makes the arc's endpoints equal, so the arc is skipped and the
                // corner stays square.
                if(!ControlPoints[1].Equals(roundPoints[0]))
                    context.ArcTo(roundPoints[0], new Size( _cornerWidth1, _cornerWidth1), 90, false, SweepDirection.Clockwise, true, this.IsSmoothJoin);
                context.LineTo(roundPoints[1],  true, this.IsSmoothJoin);
                if (!roundPoints[1].Equals(roundPoints[2]))
                    context.ArcTo(roundPoints[2], new Size(_cornerWidth0, _cornerWidth0), 90, false, SweepDirection.Clockwise, true, this.IsSmoothJoin);
                context.LineTo(roundPoints[3], true, this.IsSmoothJoin);
                if (!roundPoints[3].Equals(roundPoints[4]))
                    context.ArcTo(roundPoints[4], new Size(_cornerWidth1, _cornerWidth1), 90, false, SweepDirection.Clockwise, true, this.IsSmoothJoin);
                context.LineTo(roundPoints[5], true, this.IsSmoothJoin);
                if (!roundPoints[5].Equals(ControlPoints[0]))
                    context.ArcTo(ControlPoints[0], new Size(_cornerWidth0, _cornerWidth0), 90, false, SweepDirection.Clockwise, true, this.IsSmoothJoin);
            }
            this.BaseGeometry = geometry;
            this.InvalidateVisual();
        }

        /// <summary>
        /// For 150 by 150 with corner widths 30 and 0 this yields (150,0), (150,120), (120,150),
        /// (0,150), (0,150), (0,30).
        /// </summary>
        private PointCollection GetRoundPoints()
        {
            var height = Size.Height;
            var width = Size.Width;
            return new PointCollection
            {
                new Point(width, _cornerWidth1),
                new Point(width, height - _cornerWidth0),
                new Point(width - _cornerWidth0, height),
                new Point(_cornerWidth1, height),
                new Point(0, height - _cornerWidth1),
                new Point(0, _cornerWidth0),
            };
        }

        protected override void ClearAndSetControlPoints()
        {
            _cornerWidth0 = MinValue * _scaleX[0];
            _cornerWidth1 = MinValue * _scaleX[1];
            this.ControlPoints.Clear();
            this.ControlPoints.Add(0, new Point(_cornerWidth0, 0));
            this.ControlPoints.Add(1, new Point(Size.Width - _cornerWidth1, 0));
        }

        public override void DrawPreviewGeometry(int index, Point point)
        {
            if (index < 0 || index >= KeyPoints.Count)
                return;
            double valueMin;
            double valueMax;
            // Each handle moves along the top edge within MinValue / 2 of its own corner, capping
            // each radius there.
            if (index == 0)
            {
                valueMin = 0;
                valueMax = MinValue * 0.5;
            }
            else
            {
                valueMin = Size.Width - MinValue * 0.5;
                valueMax = Size.Width;
            }
            var value = ShapeElementHelper.GetValueBetweenMinAndMax(point.X, valueMin, valueMax);
            var pointVal = new Point(value, 0);
            // Example: width 150, MinValue 150, handle 1 dragged to x 120 stores 30 / 150 = 0.2, a
            // 30-unit top-right radius.
            _scaleX[index] = index == 0 ? value/MinValue : (Size.Width - value)/MinValue;
            this.ControlPoints[index] = pointVal;
            this.RedrawGeometry();
        }

        public override Sytazo.Storage.Standard.Geometry GetGeometrySaveInfo()
        {
            var geometry = new PresetGeometry
            {
                GeometryType = this.ShapeType.ToString(),
                Adjusts = new System.Collections.Generic.List<AdjustSaveInfo>
                {
                    new AdjustSaveInfo {Id = "0", ScaleX = _scaleX[0]},
                    new AdjustSaveInfo {Id = "1", ScaleX = _scaleX[1]},
                }
            };
            return geometry;
        }

        public override void SetGeometrySaveInfo(ShapeSaveInfo saveInfo)
        {
            var adjusts = ((PresetGeometry)saveInfo.Geometry)?.Adjusts;
            if (adjusts == null)
                return;
            if (adjusts.Count > 0)
                this._scaleX[0] = adjusts[0].ScaleX;
            if(adjusts.Count > 1)
                this._scaleX[1] = adjusts[1].ScaleX;
        }

        public override void SetSymmetry()
        {
            this.IsMirror = !this.IsMirror;
            // Swapping radii reflects the shape left to right, as the top-left and top-right
            // corners trade rounding.
            var temp = _scaleX[0];
            _scaleX[0] = _scaleX[1];
            _scaleX[1] = temp;
            this.ClearAndSetControlPoints();
            this.RedrawGeometry();
        }
        #endregion
    }
}
