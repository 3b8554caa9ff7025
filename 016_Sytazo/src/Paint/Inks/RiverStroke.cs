using System;
using System.Collections.Generic;
using System.Windows;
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

        private static double _firstDirection = 1;

        /// <summary>
        /// 1 或 -1：第一段笔迹向左时水波反向起伏，河流朝哪边画都先向同一侧起伏
        /// </summary>
        private readonly double _direction;

        public RiverStroke(StylusPointCollection stylusPoints, double scale)
            : base(stylusPoints, scale)
        {
            if (!IsDirectionInit && stylusPoints.Count > 1)
            {
                _firstDirection = stylusPoints[1].X < stylusPoints[0].X ? -1 : 1;
                IsDirectionInit = true;
            }

            _direction = _firstDirection;
            InitialDrawingAttributes(Color.FromRgb(0x3A, 0x9B, 0xE8), 3 * Scale);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = 12 * Scale;
            RoadHeight = 6 * Scale;
            DrawActions = new List<Action<DrawingContext, Point>>
            {
                (context, point) => DrawWave(context, point, _direction * RoadHeight),
                (context, point) => DrawWave(context, point, -_direction * RoadHeight),
            };
        }

        private void DrawWave(DrawingContext context, Point point, double height)
        {
            var direction = point - PrePoint;
            var normal = GetNormal(point);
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
    }
}
