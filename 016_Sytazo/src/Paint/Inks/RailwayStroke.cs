using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 铁路：两条铁轨，每步一根枕木
    /// </summary>
    public class RailwayStroke : RoadStrokeBase
    {
        public RailwayStroke(StylusPointCollection stylusPoints, double scale)
            : base(stylusPoints, scale)
        {
            InitialDrawingAttributes(Color.FromRgb(0x5A, 0x4A, 0x3A), 2 * Scale);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = 10 * Scale;
            RoadHeight = 10 * Scale;
            DrawActions = new List<Action<DrawingContext, Point>>
            {
                DrawSleeper,
            };
        }

        private void DrawSleeper(DrawingContext context, Point point)
        {
            var normal = GetNormal(point);
            var half = normal * RoadHeight / 2;
            context.DrawLine(Pen, PrePoint + half, point + half);
            context.DrawLine(Pen, PrePoint - half, point - half);
            context.DrawLine(Pen, point + half * 1.4, point - half * 1.4);
            PrePoint = point;
        }
    }
}
