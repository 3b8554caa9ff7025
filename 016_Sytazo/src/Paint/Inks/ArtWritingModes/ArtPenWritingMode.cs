/*
 * Implements an art-pen writing mode that shapes pressure at the pen tip and can join a new stroke
 * to the previous one. When a stroke becomes an element, the mode records it as the last ink along
 * with the tick count. On pen-down its dynamic renderer reads those values. If the new stroke
 * starts soon enough and close enough, the renderer appends a tapering quadratic-Bezier tail to
 * the old ink on that ink's dispatcher, and prepends a matching lead-in to the incoming points. A
 * nested tip builder queues the newest points, reworks their pressure and releases older points in
 * batches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Media;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Mathematics;
using Debug = System.Diagnostics.Debug;

namespace Sytazo.Paint.Inks.ArtWritingModes;

/// <summary>
/// 美术钢笔 2.0
/// </summary>
public class ArtPenWritingMode : HardPenInputFromBoardWritingMode
{
    /// <summary>
    /// The settings are loaded before the base switch-on runs, so ArtPenBoardSettings is already
    /// set for anything that call reaches; MemberNotNull records for nullable analysis that the
    /// property is non-null afterwards.
    /// </summary>
    [MemberNotNull(nameof(ArtPenBoardSettings))]
    protected override void OnSwitchOn()
    {
        var board = GetBoard();
        ArtPenBoardSettings = board.GetSettings<ArtPenBoardSettings>();
        base.OnSwitchOn();
    }

    /// <summary>
    /// The renderer and the tip builder read this through the mode on every use and do not cache
    /// it, so replacing it takes effect on their next read.
    /// </summary>
    public ArtPenBoardSettings ArtPenBoardSettings { get; set; }

    /// <summary>
    /// Records each converted element as the candidate for joining: LastInk becomes null when the
    /// element is not an Ink, and the tick count stamps when it was added so the next pen-down can
    /// measure the pause.
    /// </summary>
    protected override Element StrokeSynchronizerToElement(InkSynchronizer.StrokeSynchronizer synchronizer)
    {
        var element = base.StrokeSynchronizerToElement(synchronizer);
        LastInk = element as Ink;
        LastInkAddedTimestamp = Environment.TickCount;
        return element;
    }

    [CanBeNull]
    protected Ink LastInk { get; private set; }

    /// <summary>
    /// Environment.TickCount taken in StrokeSynchronizerToElement; SeamlessWriting subtracts it
    /// from the new stroke's Timestamp and compares the difference with MaxLastTwoInkTimestamp.
    /// </summary>
    protected int LastInkAddedTimestamp { get; set; }

    /// <summary>
    /// Passes this mode to the renderer so it can reach LastInk, TransformFromBoard and the
    /// settings.
    /// </summary>
    protected override HardPenInputFromBoardDynamicRenderer GetDynamicRenderer(InkCanvas inkCanvas)
    {
        return new ArtPenDynamicRenderer(inkCanvas, this);
    }
    
    /// <summary>
    /// With EnableForcePressure, a shallow copy of the shared InkBoardSettings gets IgnorePressure
    /// turned off, so pressure is used for this pen while the shared instance stays unchanged;
    /// otherwise the shared settings are passed through as they are.
    /// </summary>
    protected override void UpdateInkBoardSettings()
    {
        var settings = InkBoardSettings;
        if (ArtPenBoardSettings.EnableForcePressure)
        {
            settings = (InkBoardSettings)settings.MemberwiseClone();
            settings.IgnorePressure = false;
        }
        InkCanvas.DynamicRenderer.UpdateInkBoardSettings(settings);
    }

    protected class ArtPenDynamicRenderer : HardPenInputFromBoardDynamicRenderer
    {
        public ArtPenDynamicRenderer(InkCanvas inkCanvas, ArtPenWritingMode currentWritingPenMode) : base(inkCanvas)
        {
            CurrentWritingPenMode = currentWritingPenMode;
        }

        private ArtPenWritingMode CurrentWritingPenMode { get; }

        private ArtPenBoardSettings ArtPenBoardSettings => CurrentWritingPenMode.ArtPenBoardSettings;

        private SeamlessWritingSettings SeamlessWritingSettings => ArtPenBoardSettings.SeamlessWritingSettings;

        /// <summary>
        /// Each call returns a new builder with its own empty point queue.
        /// </summary>
        public override DynamicRenderer.InkStrokeTipBuilder GetInkStrokeTipBuilder()
        {
            return new ArtPenInkStrokeTipBuilder(CurrentWritingPenMode);
        }

        /// <summary>
        /// Joining runs before the base handling, so any lead-in points it inserts into the
        /// incoming collection are already there when the base processes the pen-down.
        /// </summary>
        protected override void OnDown(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            SeamlessWriting(stylusPointCollectionInfo);
            base.OnDown(stylusPointCollectionInfo);
        }

        /// <summary>
        /// Tries to bridge the previous ink to the stroke now starting, and returns quietly at the
        /// first failed check: no last ink, too long a pause (which also forgets the ink), a start
        /// too far sideways or too far away, a mostly rightward gap, fewer than 4 distinct points,
        /// or a gap no longer than the empty space. It builds one quadratic Bezier from the old end
        /// toward the new start, with the old stroke's closing direction as its control, and
        /// samples both ends of that curve.
        /// </summary>
        private void SeamlessWriting(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            var lastInk = CurrentWritingPenMode.LastInk;
            if (lastInk == null)
            {
                return;
            }

            var deltaTimestamp = Math.Abs(stylusPointCollectionInfo.Timestamp - CurrentWritingPenMode.LastInkAddedTimestamp);
            if (deltaTimestamp > SeamlessWritingSettings.MaxLastTwoInkTimestamp)
            {
                // A stale ink is cleared, so later pen-downs return at the null check until
                // another ink is recorded.
                CurrentWritingPenMode.LastInk = null;
                return;
            }

            var aStylusPointCollection = lastInk.InnerStroke.StylusPoints;
            var aInkLastStylusPoint = aStylusPointCollection.Last();

            var aPoint = aInkLastStylusPoint.ToPoint();

            var bStylusPointCollection = stylusPointCollectionInfo.StylusPlugInCollection;
            var bInkFirstStylusPoint = bStylusPointCollection[0];
            var bPoint = bInkFirstStylusPoint.ToPoint();

            // The old ink's points stay in their own space, and only the new first point is mapped
            // through TransformFromBoard into it. Matrix is a value type, so inverting the copy
            // leaves matrix untouched, and transformFromSlide maps generated points back.
            var matrix = CurrentWritingPenMode.TransformFromBoard;
            var transformFromSlide = matrix;
            transformFromSlide.Invert();

            bPoint = matrix.Transform(bPoint);

            var allPoints = aStylusPointCollection.Select(p => p.ToPoint()).ToList();

            // 获取此段贝塞尔曲线的点，point 为 p1 的相对向量
            static Vector GetSecondOrderBezierPointVector(double t, Vector controlVector1, Vector endVector)
            {
                // A quadratic Bezier whose start is the origin, so the P0 term drops out: B(t) =
                // 2t(1-t)·C + t²·E. For C = (10,0), E = (20,20) and t = 0.5, this gives (5,0) +
                // (5,5) = (10,5).
                var s1 = 1 - t;
                return controlVector1 * 2 * t * s1 + endVector * t * t;
            }

            // 获取 2 阶贝塞尔曲线的 t（长度比例）
            static double GetSecondOrderBezierTByLengthRatio(double ratio, Vector controlVector1, Vector endVector)
            {
                // Measures length on a 10-segment polyline through t = 0, 0.1 … 1; slot 0 stays
                // the zero vector, which is the curve's start. It finds the first segment where
                // the running length reaches ratio × total and interpolates inside it linearly. On
                // a straight curve with equal segments L and ratio 0.5, the target is 5L; at i =
                // 4, 4L + L reaches it, giving (4 + L/L)·0.1 = 0.5. The 1e-15 slack accepts ratios
                // rounded just outside [0,1].
                if (!(0.0 - 1e-15 <= ratio && ratio <= 1.0 + 1e-15))
                {
                    throw new ArgumentOutOfRangeException(nameof(ratio));
                }
                var pointVectorsInBezierCurvePolyline = new Vector[11];
                var pointDistances = new double[10];

                // 10 等分折线
                for (var i = 1; i < pointVectorsInBezierCurvePolyline.Length; i++)
                {
                    pointVectorsInBezierCurvePolyline[i] = GetSecondOrderBezierPointVector(i * 0.1, controlVector1, endVector);
                    // 点间长度
                    pointDistances[i - 1] = (pointVectorsInBezierCurvePolyline[i] - pointVectorsInBezierCurvePolyline[i - 1]).Length;
                }

                // 折线长度
                var totalPolylineLength = pointDistances.Sum() * ratio;

                // 折线已累积长度
                var totalPolylineAccuLength = 0.0;

                for (var i = 0; i < pointDistances.Length; i++)
                {
                    if (totalPolylineAccuLength + pointDistances[i] >= totalPolylineLength)
                    {
                        // 总长度减去已累积的长度，剩余部分等价于在某折线分段上
                        // 剩余长度比上此分段长度，可得在此分段上的比例
                        // 加上还没到的分段的长度，结果即为此整条折线上的长度比例
                        return (i + (totalPolylineLength - totalPolylineAccuLength) / pointDistances[i]) * 0.1;
                    }
                    totalPolylineAccuLength += pointDistances[i];
                }

                // Reached only if rounding leaves the target above the summed length; the curve's
                // end is used then.
                return 1;
            }

            StylusPoint ToAStylusPoint(Point p)
            {
                // StylusPoint is a struct, so copying the old ink's last point keeps its
                // description and other values, and only the position is replaced.
                var stylusPoint = aInkLastStylusPoint;
                stylusPoint.X = p.X;
                stylusPoint.Y = p.Y;
                return stylusPoint;
            }

            StylusPoint ToBStylusPoint(Point p)
            {
                // Points are generated in the old ink's space, so they are mapped back through the
                // inverse transform before taking the shape of the new stroke's first point.
                p = transformFromSlide.Transform(p);
                var stylusPoint = bInkFirstStylusPoint;
                stylusPoint.X = p.X;
                stylusPoint.Y = p.Y;
                return stylusPoint;
            }

            #region 计算长度

            double length = default;
            // Sums the old stroke's length and drops points within 1e-6 of their predecessor; i--
            // re-checks the point that slides into slot i, so a run of duplicates is removed
            // entirely.
            for (var i = 1; i < allPoints.Count; i++)
            {
                var clearVector = allPoints[i] - allPoints[i - 1];
                var clearVectorLength = clearVector.Length;
                if (clearVectorLength < 1e-6)
                {
                    allPoints.RemoveAt(i);
                    i--;
                    continue;
                }

                length += clearVectorLength;
            }

            var topOrderDelta = 20;

            // Average segment length divided by 20: a length of 90 over 10 points gives 90 / 9 /
            // 20 = 0.5.
            var pointDeltaLength = length / (allPoints.Count - 1) / topOrderDelta;

            var deltaX = Math.Abs(aPoint.X - bPoint.X);
            if (deltaX > SeamlessWritingSettings.MaxDeltaX)
            {
                return;
            }
            var deltaY = Math.Abs(aPoint.Y - bPoint.Y);
            // A start more than 20 to the right and within 20 vertically is not joined.
            if (deltaX > 20)
            {
                if (aPoint.X < bPoint.X && deltaY < 20)
                {
                    return;
                }
            }

            // This is the straight gap from the old end to the new start, and a gap longer than
            // MaxSeamlessLength is not joined. The vector is then normalised for the direction
            // test only, while rangleVectorLength keeps the length.
            var rangleVector = bPoint - aPoint;
            var rangleVectorLength = rangleVector.Length;
            if (rangleVectorLength > SeamlessWritingSettings.MaxSeamlessLength)
            {
                return;
            }
            rangleVector.Normalize();

            var deltaX2 = Math.Abs(rangleVector.X);
            var deltaY2 = Math.Abs(rangleVector.Y);

            // Sets the tolerance for the direction test: 1.0, or 0.7 once the vertical gap exceeds
            // 20. A rightward gap whose unit x exceeds y times this tolerance is not joined; for
            // example, direction (0.8, 0.6) with deltaY 30 gives 0.8 > 0.42.
            var deltaX22 = 1.0;
            if (deltaY > 20)
            {
                deltaX22 = 0.7;
            }
            else if (deltaY > 30)
            {
                deltaX22 = 0.5;
            }
            if (aPoint.X < bPoint.X && deltaX2 > deltaY2 * deltaX22)
            {
                return;
            }
            #endregion

            // Four points are needed because the control direction starts from the fourth-last
            // point.
            if (allPoints.Count < 4)
            {
                return;
            }

            var pointCount = SeamlessWritingSettings.AddedPointCount;

            // The empty space is 空距 when set, otherwise the gap over 连笔长度比例. The remainder is
            // split by 连笔前后比例 between the old tail and the new lead-in: with a gap of 60 and the
            // defaults, 6 stays empty and qianlen = houlen = 27.
            var lianbizonglen = SeamlessWritingSettings.空距 ?? (rangleVectorLength / SeamlessWritingSettings.连笔长度比例);
            // Exits unless the gap is strictly longer than the empty space; the negated comparison
            // also exits on NaN.
            if (!(rangleVectorLength > lianbizonglen))
            {
                return;
            }
            var qianlen = (rangleVectorLength - lianbizonglen) * SeamlessWritingSettings.连笔前后比例;
            var houlen = (rangleVectorLength - lianbizonglen) * (1 - SeamlessWritingSettings.连笔前后比例);

            // The control vector follows the old stroke's closing direction, from the fourth-last
            // point to the last, scaled to pointDeltaLength·100, which is five average segments
            // (0.5·100 = 50 for segments of 10).
            var inAControlVector = allPoints[allPoints.Count - 1] - allPoints[allPoints.Count - 4];
            inAControlVector.Normalize();
            inAControlVector *= pointDeltaLength * 100;

            var initPressureFactor = SeamlessWritingSettings.InitPressureFactor;

            #region 计算 A 体

            var additionStylusPointCollectionA = new StylusPointCollection(aStylusPointCollection.Description, pointCount);
            // The tail's parameter end is where qianlen / gap of the curve's length is reached,
            // with the straight gap used as the measure. The n points are sampled at t = end/n …
            // end.
            var end = GetSecondOrderBezierTByLengthRatio(qianlen / rangleVectorLength, inAControlVector, bPoint - aPoint);

            // 计算 A 体 的圆滑部分
            for (var i = 1; i <= pointCount; i++)
            {
                var spE = ToAStylusPoint(aPoint + GetSecondOrderBezierPointVector(i * end / pointCount, inAControlVector, bPoint - aPoint));
                // Pressure steps down linearly: with 9 points and 0.3, i = 1 gets 0.3 and i = 9
                // gets 0.3/9 ≈ 0.033.
                spE.PressureFactor = initPressureFactor / pointCount * (pointCount - i + 1);
                additionStylusPointCollectionA.Add(spE);
            }

            // 存储需要更改压力系数的笔迹点
            var lastPressureFactorIndex = aStylusPointCollection.Count - 1;
            // Scans back for the last point already at or above initPressureFactor. Every point
            // after it is raised to that value so the old end meets the tail at its starting
            // pressure; if no point qualifies, the index is -1 and all points are raised.
            while (lastPressureFactorIndex >= 0)
            {
                if (aStylusPointCollection[lastPressureFactorIndex].PressureFactor >= initPressureFactor)
                {
                    break;
                }
                lastPressureFactorIndex--;
            }

            // 添加 A 体 的圆滑部分
            lastInk.Dispatcher.InvokeAsync(() =>
            {
                // Runs later on the old ink's dispatcher, after this method has returned, using
                // the index computed above. Each struct point is read, changed and written back.
                for (var i = lastPressureFactorIndex + 1; i < aStylusPointCollection.Count; i++)
                {
                    var p = aStylusPointCollection[i];
                    p.PressureFactor = initPressureFactor;
                    aStylusPointCollection[i] = p;
                }
                aStylusPointCollection.Add(additionStylusPointCollectionA);
            });
            #endregion

            #region 计算 B 体

            var tCollection = new StylusPointCollection(bStylusPointCollection.Description, pointCount);
            // The lead-in span runs from the curve's end back to where the last houlen of length
            // begins, divided by 3. It is sampled at t = 1 - start/n … 1 - start, with pressure
            // falling from initPressureFactor as in the tail.
            var start = (1 - GetSecondOrderBezierTByLengthRatio(1 - houlen / rangleVectorLength, inAControlVector, bPoint - aPoint)) / 3;

            for (var i = 1; i <= pointCount; i++)
            {
                var spS = ToBStylusPoint(aPoint + GetSecondOrderBezierPointVector(1 - i * start / pointCount, inAControlVector, bPoint - aPoint));
                spS.PressureFactor = initPressureFactor / pointCount * (pointCount - i + 1);
                tCollection.Add(spS);
            }

            // Inserting at 0 from the last generated point backward leaves the generated points in
            // their generated order, ahead of the original first point.
            for (var i = tCollection.Count - 1; i >= 0; i--)
            {
                bStylusPointCollection.Insert(0, tCollection[i]);
            }
            #endregion
        }


        /// <summary>
        /// A variant of the join whose curve ends exactly on the new start and whose bridged
        /// lengths grow with the pause. It uses 20-segment length estimates, needs only 2 distinct
        /// points, uses a zero control vector with 4 or fewer points, and adds a time limit scaled
        /// by the curve's length.
        /// </summary>
        private void SeamlessWriting2(DynamicRenderer.StylusPointCollectionInfo stylusPointCollectionInfo)
        {
            var lastInk = CurrentWritingPenMode.LastInk;
            if (lastInk == null)
            {
                return;
            }

            var deltaTimestamp = Math.Abs(stylusPointCollectionInfo.Timestamp - CurrentWritingPenMode.LastInkAddedTimestamp);
            if (deltaTimestamp > SeamlessWritingSettings.MaxLastTwoInkTimestamp)
            {
                CurrentWritingPenMode.LastInk = null;
                DebugWriteSeamlessExitReason("离上一笔时间太久");
                return;
            }

            var matrix = CurrentWritingPenMode.TransformFromBoard;
            var transformFromSlide = matrix;
            transformFromSlide.Invert();

            var aStylusPointCollection = lastInk.InnerStroke.StylusPoints;

            var allPoints = aStylusPointCollection.Select(s => s.ToPoint()).ToList();

            // 粘黏点过滤
            ClearSamePoint(allPoints);

            if (allPoints.Count < 2)
            {
                DebugWriteSeamlessExitReason("有效笔迹点不够2个点，连笔计算至少需要2个点");
                return;
            }

            var aInkLastStylusPoint = lastInk.InnerStroke.StylusPoints.Last();

            var inALastPoint = allPoints.Last();

            // 控制点向量：取 stylusPointCollectionB 第一个笔迹点作为控制点
            var outAControlVector = matrix.Transform(stylusPointCollectionInfo.StylusPlugInCollection[0].ToPoint()) - inALastPoint;

            // 上一笔长度
            var aInkLength = allPoints.Take(allPoints.Count - 1).Zip(
                allPoints.Skip(1), (pre, next) => (pre - next).Length).Sum();

            // 获取此段贝塞尔曲线的点，point 为 p1 的相对向量
            static Vector GetSecondOrderBezierPointVector(double t, Vector controlVector1, Vector endVector)
            {
                var s1 = 1 - t;
                return controlVector1 * 2 * t * s1 + endVector * t * t;
            }

            // 获取 2 阶贝塞尔曲线的 t（长度比例）
            static double GetSecondOrderBezierTByLengthRatio(double ratio, Vector controlVector1, Vector endVector)
            {
                if (!(0.0 - 1e-15 <= ratio && ratio <= 1.0 + 1e-15))
                {
                    throw new ArgumentOutOfRangeException(nameof(ratio));
                }
                // The same search as in SeamlessWriting, but on 20 segments of 0.05 each.
                var pointVectorsInBezierCurvePolyline = new Vector[21];
                var pointDistances = new double[20];

                // 20 等分折线
                for (var i = 1; i < pointVectorsInBezierCurvePolyline.Length; i++)
                {
                    pointVectorsInBezierCurvePolyline[i] = GetSecondOrderBezierPointVector(i * 0.05, controlVector1, endVector);
                    // 点间长度
                    pointDistances[i - 1] = (pointVectorsInBezierCurvePolyline[i] - pointVectorsInBezierCurvePolyline[i - 1]).Length;
                }

                // 折线长度
                var totalPolylineLength = pointDistances.Sum() * ratio;

                // 折线已累积长度
                var totalPolylineAccuLength = 0.0;

                for (var i = 0; i < pointDistances.Length; i++)
                {
                    if (totalPolylineAccuLength + pointDistances[i] >= totalPolylineLength)
                    {
                        return (i + (totalPolylineLength - totalPolylineAccuLength) / pointDistances[i]) * 0.05;
                    }
                    totalPolylineAccuLength += pointDistances[i];
                }

                return 1;
            }

            static double GetSecondOrderBezierLength(Vector controlVector1, Vector endVector)
            {
                // Estimates the curve length on 20 segments, matching the length-ratio lookup, and
                // also writes the segment lengths to Debug output.
                Vector[] points2OrderBezier = new Vector[20 + 1];
                double[] lengths = new double[20];

                for (int i = 1; i < points2OrderBezier.Length; i++)
                {
                    points2OrderBezier[i] = GetSecondOrderBezierPointVector(i * 0.05, controlVector1, endVector);
                    var l = (points2OrderBezier[i] - points2OrderBezier[i - 1]).Length;
                    lengths[i - 1] = l;
                }

                Debug.WriteLine(string.Join(", ", lengths));
                return lengths.Sum();
            }

            // 清除局部或全局粘黏点
            static void ClearSamePoint(List<Point> points)
            {
                try
                {
                    // Walks from the end and drops the earlier of two neighbouring points that are
                    // equal within 1e-5, so each run of equal points keeps its last member; going
                    // backward keeps the indices still to be visited valid after RemoveAt.
                    for (var i = points.Count - 1; i > 0; i--)
                    {
                        if (Nearly.Equals(points[i], points[i - 1], 1e-5))
                        {
                            points.RemoveAt(i - 1);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                    throw;
                }
            }

            StylusPoint ToAStylusPoint(Point p)
            {
                var stylusPoint = aInkLastStylusPoint;
                stylusPoint.X = p.X;
                stylusPoint.Y = p.Y;
                return stylusPoint;
            }

            StylusPoint ToBStylusPoint(Point p)
            {
                p = transformFromSlide.Transform(p);
                var stylusPoint = stylusPointCollectionInfo.StylusPlugInCollection[0];
                stylusPoint.X = p.X;
                stylusPoint.Y = p.Y;
                return stylusPoint;
            }

            // 顶阶
            var tierOrder = 20;
            // 笔迹步进长度
            var pointDeltaLength = aInkLength / (allPoints.Count - 1) / tierOrder;

            // 控制点向量：取 stylusPointCollectionA 倒数第一与第四个笔迹点的连线向量
            Vector inAControlVector;
            // With more than 4 points, the control follows the direction from the fourth-last
            // point to the last. Otherwise the vector is zero and the curve becomes E·t², a
            // straight line to the new start. The result is scaled by pointDeltaLength·25, or 1.25
            // average segments.
            if (allPoints.Count > 4)
            {
                inAControlVector = allPoints[allPoints.Count - 1] - allPoints[allPoints.Count - 4];
                inAControlVector.Normalize();
            }
            else
            {
                inAControlVector = new Vector();
            }
            inAControlVector *= pointDeltaLength * 25;

            var secondOrderBezierLength = GetSecondOrderBezierLength(inAControlVector, outAControlVector);
            // The time limit grows with length: a curve of 40 with pointDeltaLength 0.5 allows 40
            // / 0.5 · 4 = 320. Beyond that, the last ink is forgotten.
            if (deltaTimestamp > secondOrderBezierLength / pointDeltaLength * 4)
            {
                CurrentWritingPenMode.LastInk = null;
                return;
            }

            if (outAControlVector.Length > SeamlessWritingSettings.MaxSeamlessLength)
            {
                return;
            }

            var pointCount = SeamlessWritingSettings.AddedPointCount;

            var emptyDistance = SeamlessWritingSettings.空距;

            // The empty space is 空距 when set, otherwise the curve length over 连笔长度比例. The tail
            // grows with the pause up to what remains, and the lead-in matches the tail unless
            // less is left. Example: curve 40, ratio 10 (empty 4), pause 30, step 0.5 gives tail
            // min(15, 36) = 15 and lead-in min(21, 15) = 15.
            var emptyLuoJuli = emptyDistance ?? (secondOrderBezierLength / SeamlessWritingSettings.连笔长度比例);

            var lianbiLen = Math.Min(deltaTimestamp * pointDeltaLength, secondOrderBezierLength - emptyLuoJuli);

            var lianbiLen2 = Math.Min(secondOrderBezierLength - lianbiLen - emptyLuoJuli, lianbiLen);

            var initPressureFactor = SeamlessWritingSettings.InitPressureFactor;

            #region 计算 A 体

            var additionStylusPointCollectionA = new StylusPointCollection(aStylusPointCollection.Description, pointCount);
            // Samples as SeamlessWriting does, but the lengths are taken as fractions of the
            // estimated curve length.
            var end = GetSecondOrderBezierTByLengthRatio(lianbiLen / secondOrderBezierLength, inAControlVector, outAControlVector);

            for (var i = 1; i <= pointCount; i++)
            {
                var t = i * end / pointCount;
                var spE = ToAStylusPoint(inALastPoint + GetSecondOrderBezierPointVector(t, inAControlVector, outAControlVector));
                spE.PressureFactor = initPressureFactor / pointCount * (pointCount - i + 1);
                additionStylusPointCollectionA.Add(spE);
            }

            var lastPressureFactorIndex = aStylusPointCollection.Count - 1;
            while (lastPressureFactorIndex >= 0)
            {
                if (aStylusPointCollection[lastPressureFactorIndex].PressureFactor >= initPressureFactor)
                {
                    break;
                }
                lastPressureFactorIndex--;
            }

            // The same deferred edit on the old ink's dispatcher as in SeamlessWriting.
            lastInk.Dispatcher.InvokeAsync(() =>
            {
                for (var i = lastPressureFactorIndex + 1; i < aStylusPointCollection.Count; i++)
                {
                    var p = aStylusPointCollection[i];
                    p.PressureFactor = initPressureFactor;
                    aStylusPointCollection[i] = p;
                }
                aStylusPointCollection.Add(additionStylusPointCollectionA);
            });
            #endregion

            #region 计算 B 体

            var tCollection = new StylusPointCollection(stylusPointCollectionInfo.StylusPlugInCollection.Description, pointCount);
            var start = (1 - GetSecondOrderBezierTByLengthRatio(1 - lianbiLen2 / secondOrderBezierLength, inAControlVector, outAControlVector)) / 3;

            for (var i = 1; i <= pointCount; i++)
            {
                var t = 1 - i * start / pointCount;
                var spS = ToBStylusPoint(inALastPoint + GetSecondOrderBezierPointVector(t, inAControlVector, outAControlVector));
                spS.PressureFactor = initPressureFactor / pointCount * (pointCount - i + 1);
                tCollection.Add(spS);
            }

            for (var i = tCollection.Count - 1; i >= 0; i--)
            {
                stylusPointCollectionInfo.StylusPlugInCollection.Insert(0, tCollection[i]);
            }
            #endregion
        }

        /// <summary>
        /// Conditional("DEBUG") drops every call to this method from builds without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugWriteSeamlessExitReason(string reason)
        {
        }

        /// <summary>
        /// Keeps the newest input points in a queue whose tail is the pen tip, reworks their
        /// pressure as points arrive and releases the oldest half in batches. The converter and tip
        /// provider are read through the mode on each call.
        /// </summary>
        protected class ArtPenInkStrokeTipBuilder : DynamicRenderer.InkStrokeTipBuilder
        {
            private readonly ArtPenWritingMode _artPenWritingMode;

            public ArtPenInkStrokeTipBuilder(ArtPenWritingMode currentWritingPenMode)
            {
                _artPenWritingMode = currentWritingPenMode;
            }

            private ArtPenBoardSettings Settings => _artPenWritingMode.ArtPenBoardSettings;

            private IArtDynamicInkTipPressureFactorProvider TipFactorProvider => Settings.TipPressureFactorProvider;

            private IArtInkStrokePressureFactorConverter StrokeFactorConverter => Settings.StrokePressureFactorConverter;

            /// <summary>
            /// Tip index counts back from the newest queued point, so 0 is the newest and maps to
            /// queue index Count - tipIndex - 1. Each pressure first passes through the converter,
            /// which receives the queued points plus this one. The first call only creates the
            /// queue and stores the point; calls return null until a batch is released.
            /// </summary>
            public override StylusPointCollection AddPoint(StylusPoint stylusPoint, int timestamp = -1)
            {
                StylusPoint GetPointFromQueue(int tipIndex)
                {
                    var queueIndex = ToQueueIndex(tipIndex);
                    return _stylusPointQueue[queueIndex];
                }

                void SetPointToQueue(int tipIndex, StylusPoint point)
                {
                    var queueIndex = ToQueueIndex(tipIndex);
                    _stylusPointQueue[queueIndex] = point;
                }

                int ToQueueIndex(int tipIndex)
                {
                    return _stylusPointQueue.Count - tipIndex - 1;
                }

                IReadOnlyList<StylusPoint> recentPoints = _stylusPointQueue?.Concat(new[] { stylusPoint }).ToList();
                stylusPoint.PressureFactor = StrokeFactorConverter.ConvertPressureFactor(stylusPoint.PressureFactor, recentPoints ?? new[] { stylusPoint });

                if (_stylusPointQueue == null)
                {
                    _stylusPointQueue = new StylusPointQueue(18);
                    stylusPoint.PressureFactor *= TipFactorProvider.GetMultiplicationFactor(0);
                    _stylusPointQueue.Enqueue(stylusPoint);
                    return null;
                }

                StylusPointCollection addition = null;

                // At 16 queued points, the oldest 8 are handed out, plus a copy of the ninth,
                // which stays queued so the batch joins what remains. The queue drops to 8, then 9
                // after this point, so it never holds more than 16.
                if (_stylusPointQueue.Count == 16)
                {
                    addition = new StylusPointCollection(stylusPoint.Description);

                    for (var i = 0; i < 8; i++)
                    {
                        addition.Add(_stylusPointQueue.Dequeue());
                    }

                    addition.Add(_stylusPointQueue[0]);
                }

                // GetOriginFactor undoes the provider's factor on the two newest points so raw
                // pressures can be compared. If the new pressure is within 0.001 of the
                // second-newest, the newest takes that value; otherwise the new pressure is held
                // within 0.2 of the newest's, so 0.5 followed by 0.9 becomes 0.7.
                if (_stylusPointQueue.Count >= 2)
                {
                    var p0 = GetPointFromQueue(0);
                    var p1 = GetPointFromQueue(1);

                    var originP0 = TipFactorProvider.GetOriginFactor(0, p0.PressureFactor);
                    var originP1 = TipFactorProvider.GetOriginFactor(1, p1.PressureFactor);
                    var originP2 = stylusPoint.PressureFactor;

                    if (Math.Abs(originP2 - originP1) < 0.001)
                    {
                        originP0 = originP1;
                    }
                    else
                    {
                        if (originP0 - originP2 > 0.2f)
                        {
                            originP2 = originP0 - 0.2f;
                        }
                        else if (originP2 - originP0 > 0.2f)
                        {
                            originP2 = originP0 + 0.2f;
                        }
                    }

                    stylusPoint.PressureFactor = originP2;

                    // Both points are re-encoded for their current tip indices and written back,
                    // because the queue holds struct copies.
                    p0.PressureFactor = TipFactorProvider.GetPressureFactor(0, originP0);
                    p1.PressureFactor = TipFactorProvider.GetPressureFactor(1, originP1);

                    SetPointToQueue(0, p0);
                    SetPointToQueue(1, p1);
                }

                _stylusPointQueue.Enqueue(stylusPoint);

                // After the enqueue, the newest TipPressureCount points, or every point when fewer
                // are queued, are multiplied by the provider's factor for their tip index.
                var fixPressureCount = Math.Min(TipFactorProvider.TipPressureCount, _stylusPointQueue.Count);

                for (var i = 0; i < fixPressureCount; i++)
                {
                    var queueIndex = _stylusPointQueue.Count - i - 1;

                    var queueStylusPoint = _stylusPointQueue[queueIndex];

                    queueStylusPoint.PressureFactor *= TipFactorProvider.GetMultiplicationFactor(i);
                    _stylusPointQueue[queueIndex] = queueStylusPoint;
                }

                return addition;
            }

            private StylusPointCollection _stylusPointCollection;
            private StylusPointQueue _stylusPointQueue;

            /// <summary>
            /// Returns null when nothing is queued. One collection with capacity 18 is reused:
            /// every read passes it to CopyToStylusPointCollection and returns that same object.
            /// </summary>
            public override StylusPointCollection StrokeTipCollection
            {
                get
                {
                    if (_stylusPointQueue == null || _stylusPointQueue.Count == 0)
                    {
                        return null;
                    }

                    if (_stylusPointCollection == null)
                    {
                        _stylusPointCollection = new StylusPointCollection(_stylusPointQueue[0].Description, 18);
                    }

                    var result = _stylusPointCollection;
                    _stylusPointQueue.CopyToStylusPointCollection(result);
                    return result;
                }
            }

            /// <summary>
            /// Skips the base redraw until at least one point is queued.
            /// </summary>
            public override void Redraw()
            {
                if (_stylusPointQueue == null || _stylusPointQueue.Count == 0)
                {
                    return;
                }

                base.Redraw();
            }

            private int GetQueueIndex(int tipIndex)
            {
                return _stylusPointQueue.Count - tipIndex - 1;
            }
        }
    }
}
