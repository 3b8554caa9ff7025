using System;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 沿笔迹每隔一个步长画一次图案
    /// </summary>
    internal static class RoadStrokeDrawing
    {
        public static void Draw(RoadStrokeBase stroke, DrawingContext context, Func<Point, bool> checkPoint, Action<DrawingContext, Point> drawPoint)
        {
            var points = stroke.StylusPoints;
            if (points.Count == 0)
            {
                return;
            }

            // 第一个点只作为起点
            var last = (Point)points[0];
            checkPoint(last);
            double walked = 0;
            for (int i = 1; i < points.Count; i++)
            {
                var current = (Point)points[i];
                var segment = current - last;
                var length = segment.Length;
                while (length > 0 && walked + length >= stroke.StepLength)
                {
                    var step = stroke.StepLength - walked;
                    var point = last + segment / length * step;
                    if (checkPoint(point))
                    {
                        drawPoint(context, point);
                    }

                    segment = current - point;
                    length = segment.Length;
                    last = point;
                    walked = 0;
                }

                walked += length;
                last = current;
            }
        }
    }
}
