using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 河流：沿笔迹交替画起伏的水波
    /// </summary>
    public class RiverStroke : RoadStrokeBase
    {
        /// <summary>
        /// 水波的起伏方向是否已随第一段笔迹定下
        /// </summary>
        public static bool IsDirectionInit { get; set; }

        public RiverStroke(StylusPointCollection stylusPoints, double scale)
            : base(stylusPoints, scale)
        {
            IsDirectionInit = true;
            InitialDrawingAttributes(Color.FromRgb(0x3A, 0x9B, 0xE8), 3 * Scale);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = 12 * Scale;
            RoadHeight = 6 * Scale;
            DrawActions = new List<Action<DrawingContext, Point>>
            {
                (context, point) => DrawWave(context, point, RoadHeight),
                (context, point) => DrawWave(context, point, -RoadHeight),
            };
        }

        private void DrawWave(DrawingContext context, Point point, double height)
        {
            var direction = point - PrePoint;
            var normal = direction.Length == 0 ? new Vector(0, 1) : new Vector(-direction.Y, direction.X) / direction.Length;
            var control = PrePoint + direction / 2 + normal * height;
            var geometry = new StreamGeometry();
            using (var g = geometry.Open())
            {
                g.BeginFigure(PrePoint, false, false);
                g.QuadraticBezierTo(control, point, true, true);
            }

            context.DrawGeometry(null, Pen, geometry);
            PrePoint = point;
        }

        protected override void DrawCore(DrawingContext drawingContext, DrawingAttributes drawingAttributes)
        {
            PrePoint = new Point(double.NegativeInfinity, double.NegativeInfinity);
            RoadStrokeDrawing.Draw(this, drawingContext, CheckPoint, DrawPoint);
        }
    }
}
