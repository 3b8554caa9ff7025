using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 长城：城墙，垛口与墙垛交替
    /// </summary>
    public class GreatwallStroke : RoadStrokeBase
    {
        public GreatwallStroke(StylusPointCollection stylusPoints, double scale)
            : base(stylusPoints, scale)
        {
            InitialDrawingAttributes(Color.FromRgb(0x9C, 0x6B, 0x3E), 2 * Scale);
            InitialDrawBehaviors();
        }

        protected override void InitialDrawBehaviors()
        {
            StepLength = 8 * Scale;
            RoadHeight = 12 * Scale;
            DrawActions = new List<Action<DrawingContext, Point>>
            {
                (context, point) => DrawWall(context, point, RoadHeight),
                (context, point) => DrawWall(context, point, RoadHeight * 1.5),
            };
        }

        private void DrawWall(DrawingContext context, Point point, double height)
        {
            var normal = GetNormal(point);
            var geometry = new StreamGeometry();
            using (var g = geometry.Open())
            {
                g.BeginFigure(PrePoint, true, true);
                g.LineTo(point, true, false);
                g.LineTo(point + normal * height, true, false);
                g.LineTo(PrePoint + normal * height, true, false);
            }

            context.DrawGeometry(Brush, Pen, geometry);
            PrePoint = point;
        }
    }
}
