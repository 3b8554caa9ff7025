/*
 * Reshapes a brush stroke as points arrive so that its width behaves like a calligraphy brush. The
 * constructor resets the existing pressures and sets a tilted elliptical tip. Each Add smooths the
 * incoming pressure against recent history, inverts it so that harder pressure draws thinner,
 * blends it with nearby trailing points and appends the result to Stroke. The head is reshaped at
 * most once, either during Add or in Complete. Complete also tapers the tail, so it belongs after
 * the last Add.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Linq;

#endregion

namespace Sytazo.Paint.Inks.BrushPen_
{
    internal class BrushStrokeOptimizer
    {
        #region Private Fields

        private const double RememberingFactor = 0.95;

        private const int ModifyStylusTipPointCount = 17;

        /// <summary>
        ///      考虑到速度情况所纪录的历史记录数量。
        /// </summary>
        private const int HistoryCount = 30;

        /// <summary>
        ///      笔锋转折点的Pow系数。该系数越大，则转折效果越激烈。
        /// </summary>
        private const double PowFactor = 0.4;

        /// <summary>
        ///      笔锋转折点的最小系数。
        /// </summary>
        private const double MinFactor = 0.3;

        /// <summary>
        ///      笔锋始端点的数量。
        /// </summary>
        private const int HeadPointCount = 30;

        /// <summary>
        ///      笔锋起始点, 最初的点需要经过该变量变换。
        /// </summary>
        private const double StrokeHeadMagnifingRatio = 1.8;

        /// <summary>
        ///      笔锋末端点的数量。
        /// </summary>
        private const int RearPointCount = 20;

        /// <summary>
        ///      线的粗细的转折取中点，在此方法中，取的为0.5。如果此参数为1，则线头转折处等于当前压力值；
        ///      如果此参数为0，则等于上一个笔迹宽度。此参数取值范围为0至1。
        /// </summary>
        private const double GradientRatio = 0.5;

        /// <summary>
        ///      粘连点的半径, 将会被和DrawingAttributes的Width相乘。
        /// </summary>
        private const double AdjoinRadiusRatio = 5;

        /// <summary>
        ///      相邻点粘连系数。
        /// </summary>
        private const double AdjoinRememberRatio = 0.3;

        /// <summary>
        ///      和上一个相连点最大的距离。
        /// </summary>
        private const double DeflectingFactor = 100;

        /// <summary>
        ///      首端要进行压感细化，以获取更佳好看的笔锋。
        /// </summary>
        private const float FirstPointPressureFactor = 0.2f;
        /// <summary>
        /// Raw pressures from recent Add calls; after each Add at most 29 remain.
        /// </summary>
        private readonly Queue<double> _queue = new Queue<double>();
        private bool _done;

        #endregion

        #region Ctor

        public BrushStrokeOptimizer(Stroke stroke)
        {
            Stroke = stroke;
            var points = Stroke.StylusPoints.ToArray();
            Stroke.StylusPoints =
                new StylusPointCollection(
                    points.Select(x => new StylusPoint(x.X, x.Y, FirstPointPressureFactor)));

            var matrix = new Matrix();
            matrix.Scale(0.5, 1);
            var random = new Random();
            // NextDouble is in [0, 1), so the tip turns by an angle from -60 degrees up to, but
            // not including, -45 degrees.
            matrix.Rotate(-45 + 15 * (random.NextDouble() - 1));

            Stroke.DrawingAttributes.StylusTip = StylusTip.Ellipse;
            Stroke.DrawingAttributes.StylusTipTransform = matrix;

            // Halving and then adding 3 turns a width of 10 into 8 and a width of 2 into 4.
            Stroke.DrawingAttributes.Width *= 0.5;
            Stroke.DrawingAttributes.Width += 3;
            Stroke.DrawingAttributes.Height *= 0.5;
            Stroke.DrawingAttributes.Height += 3;
        }

        #endregion

        #region Public Properties

        public Stroke Stroke { get; private set; }

        #endregion

        #region Public Methods

        public IEnumerable<StylusPoint> Add(StylusPointCollection stylusPoints)
        {
            return stylusPoints.Select(Add).ToArray();
        }

        /// <summary>
        ///      添加笔迹节点。
        /// </summary>
        /// <param name="stylusPoint"></param>
        /// <returns>经优化后的笔迹节点。</returns>
        public StylusPoint Add(StylusPoint stylusPoint)
        {
            double pressureFactor = stylusPoint.PressureFactor;
            var point = stylusPoint.ToPoint();
            Stroke.StylusPoints.Last().ToPoint();

            _queue.Enqueue(pressureFactor);
            if (_queue.Count >= HistoryCount)
            {
                _queue.Dequeue();
            }

            // Example: a history average and raw pressure of 0.5 give 0.5, Pow gives about 0.758,
            // and the floor keeps it; inverting gives about 0.396, and the shift and scale give
            // about 0.363.
            pressureFactor = _queue.Average() * RememberingFactor + pressureFactor * (1 - RememberingFactor);
            pressureFactor = Math.Pow(pressureFactor, PowFactor);
            pressureFactor = Math.Max(pressureFactor, MinFactor);

            //翻转
            pressureFactor = MinFactor / pressureFactor;
            //同时为了不让笔锋全部消失，将其抬高
            pressureFactor -= 0.05;
            pressureFactor *= 1.05;

            // With pressures from 0 to 1, the value already lies between about 0.2625 (full
            // pressure) and 0.9975 (near zero), so these clamps change nothing for such input.
            pressureFactor = Math.Min(pressureFactor, 1);

            pressureFactor = Math.Max(pressureFactor, 0.05);

            //因为笔锋的笔迹直径与笔迹平移长度有关，所以必须在此处设定，否则无法调整：
            var off = (stylusPoint.ToPoint() - Stroke.StylusPoints[0].ToPoint());
            // Triggers the head reshape at the thirtieth point, or once the pen is more than 30
            // units from the first point, passing the current factor as the width the head should
            // ease into.
            if ((Stroke.StylusPoints.Count == HeadPointCount) || off.Length > HeadPointCount)
            {
                AdjustHead(HeadPointCount, pressureFactor);
            }

            // At the seventeenth point, a stroke heading right with a downward slope above 0.15
            // (WPF y grows down) gets a fixed 30 degree tip in place of the random tilt.
            if ((Stroke.StylusPoints.Count == ModifyStylusTipPointCount) && off.X > 0 && off.Y / off.X > 0.15)
            {
                var matrix = new Matrix();
                matrix.Scale(0.5, 1);
                matrix.Rotate(30);
                Stroke.DrawingAttributes.StylusTip = StylusTip.Ellipse;
                Stroke.DrawingAttributes.StylusTipTransform = matrix;
            }

            // Neighbours can only raise the factor: an own value of 0.4 with a neighbour maximum
            // of 0.8 gives 0.4 * 0.7 + 0.8 * 0.3 = 0.52.
            var pressureFactor2 = pressureFactor;
            if (GetAdjoinPoints(stylusPoint).Any())
            {
                pressureFactor2 = GetAdjoinPoints(stylusPoint).Max(x => x.PressureFactor);
                if (pressureFactor2 < pressureFactor)
                {
                    pressureFactor2 = pressureFactor;
                }
            }

            stylusPoint = new StylusPoint(
                point.X, point.Y,
                (float) (pressureFactor * (1 - AdjoinRememberRatio) + pressureFactor2 * AdjoinRememberRatio));

            Stroke.StylusPoints.Add(stylusPoint);

            return stylusPoint;
        }

        /// <summary>
        /// Tail first, then head. The tail step adds points, so 25 points grow to 43 and skip the
        /// head reshape, while 15 points skip the tail and get the head reshaped over all 15 with
        /// the 1.8 magnification, unless Add already did it.
        /// </summary>
        public void Complete()
        {
            AdjustRear();

            if (Stroke.StylusPoints.Count < HeadPointCount)
            {
                AdjustHead(Stroke.StylusPoints.Count, double.NaN);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        ///      修整笔迹头。
        /// </summary>
        /// <param name="pointCount">要修整的节点数目</param>
        /// <param name="jointFactor">当数目为空时，表示修整尾端。否则表示曲线之间转折的过渡压感系数。</param>
        private void AdjustHead(int pointCount, double jointFactor = double.NaN)
        {
            //如果已修缮过则返回
            if (_done)
            {
                return;
            }
            //标记已完成由于第一次修整是用户移动数目达到30时的修整，也许要屡次修整，这会让性能遇到极大的问题。
            _done = true;

            // At most every current point is reshaped. For example, with 12 points and pointCount
            // 30, only 12 points exist to take.
            pointCount = Math.Min(pointCount, Stroke.StylusPoints.Count);
            //复制一个要被修整的副本。
            var pointWaitingForAdjustment = Stroke.StylusPoints.Take(pointCount).ToArray();
            //计算副本的"压感力度"。
            var average = pointWaitingForAdjustment.Average(x => x.PressureFactor);

            //计算强度放大倍数。
            //1-0.5首项
            var dbl = -GradientRatio;
            ++dbl;
            // dbl is 0.5, so ratio is 2 * jointFactor / average; the first point gets 2 *
            // jointFactor and the thirtieth of 30 gets 31/30 of it, easing the head into the width
            // Add is using.
            var ratio = jointFactor / average / dbl;
            //首尾坐标，强度系数求解公式。
            if (double.IsNaN(jointFactor))
            {
                // Without a joint factor, the first point gets 1.8 times the average pressure,
                // falling toward 0.9 times by the end.
                ratio = StrokeHeadMagnifingRatio;
            }
            // The reshaped copies are appended after all current points; the loop below then
            // removes the originals by value.
            Stroke.StylusPoints.Add(new StylusPointCollection(pointWaitingForAdjustment.Select((p, i) =>
            {
                //以数目来计算进度。
                var rate = (double) i / pointCount * GradientRatio;
                rate = -rate;
                //因为进度要反转。
                rate++;
                //计算压感增益。
                rate = rate * average * ratio;
                //因为压感最高为1，所以进行一个边界检测。
                rate = Math.Min(rate, 1);
                //计算新的压感强度
                return new StylusPoint(p.X, p.Y, (float) rate);
            })));

            //完成数据修整。
            foreach (var stylusPoint in pointWaitingForAdjustment)
            {
                Stroke.StylusPoints.Remove(stylusPoint);
            }
        }

        /// <summary>
        /// Rebuilds the last 19 points newest-first with a midpoint after each one except the
        /// oldest, giving 37 points, and scales their pressure by i / 38. The stroke's final point
        /// gets 0 and the oldest kept one about 0.95 of its pressure, while strokes under 20 points
        /// are left alone. The result is reversed back to drawing order and appended, and the
        /// originals are removed.
        /// </summary>
        private void AdjustRear()
        {
            if (Stroke.StylusPoints.Count < RearPointCount)
            {
                return;
            }
            //提取IEnumerable<StylusPoint>并反转。
            var stylusPoints =
                Stroke.StylusPoints.ReverseAsEnumerable().Take(RearPointCount - 1).ToArray();
            //初始化stylusPost中间过渡点它的计数将为一正好计数的两倍。
            var stylusPointsAdjusted = new List<StylusPoint>();
            //添加过渡点
            for (var i = 0; i < stylusPoints.Length - 1; i++)
            {
                //暂时获取尾部压感
                var stealDot = stylusPoints[i];
                //暂时获取次尾部压感
                var nextDot = stylusPoints[i + 1];
                var stealMiddlePoint = new StylusPoint((stealDot.X + nextDot.X) / 2,
                    (stealDot.Y + nextDot.Y) / 2, (stealDot.PressureFactor + nextDot.PressureFactor) / 2);
                stylusPointsAdjusted.Add(stealDot);
                stylusPointsAdjusted.Add(stealMiddlePoint);
            }
            //补添加原笔迹的终点。
            stylusPointsAdjusted.Add(stylusPoints.Last());

            //转正
            var result = stylusPointsAdjusted.Select((p, i) => new StylusPoint(p.X, p.Y, p.PressureFactor * i / (RearPointCount - 1) / 2)).ReverseAsEnumerable();
            Stroke.StylusPoints.Add(new StylusPointCollection(result));
            //移除原笔迹原尾部分点。
            foreach (var point in stylusPoints)
            {
                Stroke.StylusPoints.Remove(point);
            }
        }

        /// <summary>
        /// Walks back from the newest stored point and stops at the first one 5 * Width or farther
        /// away, so only an unbroken recent run counts; the query is lazy and runs again on each
        /// enumeration.
        /// </summary>
        private IEnumerable<StylusPoint> GetAdjoinPoints(StylusPoint stylusPoint)
        {
            var radius = AdjoinRadiusRatio * Stroke.DrawingAttributes.Width;
            var result = Stroke.StylusPoints.ReverseAsEnumerable()
                               .TakeWhile(x => LengthBetween(x, stylusPoint) < radius);

            return result;
        }

        private static double LengthBetween(StylusPoint leftPoint, StylusPoint rightPoint)
        {
            return (leftPoint.ToPoint() - rightPoint.ToPoint()).Length;
        }

        #endregion
    }
}
