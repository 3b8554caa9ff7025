/*
 * Draws a closed outline through four key points, joining each to the next and the last back to
 * the first, by an elliptical arc or, for a segment marked as changed, by a polyline through its
 * own points. Arc radii come from the spans between opposite key points. RefreshKeyPoints takes
 * the bounding box of key points and changed segment points, shifts everything so the box starts
 * at the origin, then resizes, updates the text area and redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    internal class CircleShape : ShapeBase
    {
        #region Properties
        #region Public Methods
        public CircleShape()
        {
            // These are the left, top, right and bottom midpoints of the 150 by 150 box; segment i
            // runs from key point i to key point i + 1.
            KeyPoints = new PointCollection
            {
                new Point(0, 75),
                new Point(75, 0),
                new Point(150, 75),
                new Point(75, 150)
            };
            Size = new Size(150, 150);
        }
        protected override TextEditorLocationInfoSetResult UpdateTextEditorLocationInfo(Size size)
        {
            return new TextEditorLocationInfoSetResult
            {
                Width = 0.6 * size.Width,
            };
        }

        public sealed override void RedrawGeometry()
        {
            Size ellipseSize = this.GetEllipseSize();
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(KeyPoints[0], true, true);
                for (int i = 0; i < KeyPoints.Count; i++)
                {
                    int j = (i + 1 >= KeyPoints.Count) ? 0 : (i + 1);
                    if (!_arcInfos[i].IsChanged)
                    {
                        // Each default segment is a clockwise quarter of the radius-75 circle
                        // centered at (75, 75).
                        context.ArcTo(KeyPoints[j], ellipseSize, 0, false, SweepDirection.Clockwise, true, this.IsSmoothJoin);
                    }
                    else
                    {
                        context.PolyLineTo(_arcInfos[i].Points, true, this.IsSmoothJoin);
                    }
                }
                context.Close();
            }
            this.BaseGeometry = geometry;
        }

        /// <summary>
        /// Radii are half the distance from key point 0 to 2 and from 1 to 3; the defaults give 150
        /// / 2 = 75 for both.
        /// </summary>
        private Size GetEllipseSize()
        {
            var verticalVector = this.KeyPoints[2] - this.KeyPoints[0];
            var horizonVector = this.KeyPoints[3] - this.KeyPoints[1];
            return new Size(verticalVector.Length / 2, horizonVector.Length / 2);
        }

        public override void RefreshKeyPoints()
        {
            double minX = Double.MaxValue;
            double minY = Double.MaxValue;
            double maxX = Double.MinValue;
            double maxY = Double.MinValue;
            foreach (var point in GetAllPoints())
            {
                if (maxX < point.X)
                    maxX = point.X;
                if (minX > point.X)
                    minX = point.X;
                if (maxY < point.Y)
                    maxY = point.Y;
                if (minY > point.Y)
                    minY = point.Y;
            }

            // Example: with a smallest x of -10 and smallest y of 5, every key point moves by
            // (+10, -5), and RefreshOwnPoints applies the same offsets to the changed segments.
            for (int i = 0; i < KeyPoints.Count; i++)
            {
                KeyPoints[i] = new Point(KeyPoints[i].X - minX, KeyPoints[i].Y - minY);
            }

            this.SetSize(maxX - minX, maxY - minY);
            this.RefreshOwnPoints(minX, minY);
            this.SetTextLocationInfo();
            this.RedrawGeometry();
        }

        private IEnumerable<Point> GetAllPoints()
        {
            var points = new List<Point>();
            points.AddRange(KeyPoints);
            foreach (var arcInfo in this._arcInfos.Where(arcInfo => arcInfo.IsChanged))
            {
                points.AddRange(arcInfo.Points);
            }
            return points;
        }

        protected override void RefreshOwnPoints(double offsetx, double offsety)
        {
            foreach (var arcInfo in this._arcInfos.Where(arcInfo => arcInfo.IsChanged))
            {
                arcInfo.Points = arcInfo.Points.Select(point => new Point(point.X - offsetx, point.Y - offsety)).ToList();
            }
        }

        private readonly List<ArcInfo> _arcInfos = new List<ArcInfo>
        {
            new ArcInfo(),
            new ArcInfo(),
            new ArcInfo(),
            new ArcInfo()
        };

        /// <summary>
        /// When IsChanged is set, the segment is drawn through Points instead of an arc, and those
        /// points also count toward the bounding box.
        /// </summary>
        private class ArcInfo
        {
            public bool IsChanged { get; set; }
            public List<Point> Points { get; set; } = new List<Point>();
        }
        #endregion
        #endregion
    }
}
