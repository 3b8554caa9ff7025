/*
 * Edits a shape's key-point path of line, quadratic and cubic segments. BezierIndexList holds the
 * key-point index where each curve segment starts, and BezierTypes holds its kind in the same
 * position; points between a start and its segment's end are control points, and an index not in
 * the list starts a straight line. AddPointToGeometry splits the segment that starts at an index
 * at the sampled point nearest the click. It then shifts the stored indexes past the split,
 * records the new segment start, adds a balance flag for the new node, and refreshes the shape and
 * its selection box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class BezierHelper
    {
        /// <summary>
        /// Returns the kind of the segment ending at editIndex, then the kind of the segment
        /// starting there; the second item is null when editIndex is not in BezierIndexList, so a
        /// straight line start gives null, not Line.
        /// </summary>
        public static Tuple<BezierType?, BezierType?> GetPreAndEditType(ShapeElement currentElement, int editIndex)
        {
            BezierType? editType = default;
            if (currentElement.BezierInfo.BezierIndexList.Contains(editIndex))
            {
                var index = currentElement.BezierInfo.BezierIndexList.IndexOf(editIndex);
                editType = currentElement.BezierInfo.BezierTypes[index];
            }

            var preType = GetPreBezierType(currentElement, editIndex);
            return new Tuple<BezierType?, BezierType?>(preType, editType);
        }


        private static BezierType? GetPreBezierType(ShapeElement currentElement, int editIndex)
        {
            // A quadratic ending at editIndex starts two points earlier and a cubic three; e.g.
            // editIndex 7 checks for a quadratic at 5, then a cubic at 4.
            var preIndex = editIndex - 2;
            var prePreIndex = editIndex - 3;
            if (editIndex == 0) // 编辑点为组成闭合形状的第一个点
            {
                if (currentElement.ShapeType == ShapeType.FreeLine)
                {
                    return null;
                }

                // The segment into the first point of a closed shape is the closing one at the end
                // of the list: with 10 key points, a quadratic at 8 or a cubic at 7.
                preIndex = currentElement.KeyPoints.Count - 2;
                prePreIndex = currentElement.KeyPoints.Count - 3;
            }

            // The quadratic test runs first, so it wins if both match; a start found with the
            // other kind is ignored.
            if (currentElement.BezierInfo.BezierIndexList.Contains(preIndex))
            {
                var index = currentElement.BezierInfo.BezierIndexList.IndexOf(preIndex);
                if (currentElement.BezierInfo.BezierTypes[index] == BezierType.Quadratic)
                {
                    return BezierType.Quadratic;
                }
            }

            if (currentElement.BezierInfo.BezierIndexList.Contains(prePreIndex))
            {
                var index = currentElement.BezierInfo.BezierIndexList.IndexOf(prePreIndex);
                if (currentElement.BezierInfo.BezierTypes[index] == BezierType.Cubic)
                {
                    return BezierType.Cubic;
                }
            }

            return null;
        }

        public static void AddPointToGeometry(ShapeElement e, int index, Point p)
        {
            // Indexes absent from BezierIndexList are treated as straight line starts.
            var editType = BezierType.Line;

            var editTypeIndex = e.BezierInfo.BezierIndexList.IndexOf(index);
            if (editTypeIndex != -1)
            {
                editType = e.BezierInfo.BezierTypes[editTypeIndex];
            }

            if (editType == BezierType.Line)
            {
                InsertPointToLine(e, index, p);
            }
            else if (editType == BezierType.Quadratic)
            {
                InsertPointToQuadratic(e, index, p);
            }
            else
            {
                InsertPointToCubic(e, index, p);
            }

            // The flag goes right after the node that starts the edited segment; an index past the
            // list end is ignored outside debug mode.
            var nodeIndex = index - e.BezierInfo.BezierIndexList.Zip(e.BezierInfo.BezierTypes, (k, t) => k < index ? (t == BezierType.Cubic ? 2 : t == BezierType.Quadratic ? 1 : 0) : 0).Sum();
            // nodeIndex subtracts the control points of segments starting before index; e.g. a
            // cubic at 0 and index 3 give 3 − 2 = 1, so the flag is inserted at 2. The sum reads
            // only entries below index, which the insert steps above never shift or add.
            if (nodeIndex + 1 <= e.ShapeNodeIsBalance.Count)
            {
                e.ShapeNodeIsBalance.Insert(nodeIndex + 1, true);
            }
            else
            {
                if (DebuggingProperties.IsDebug)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), "添加的点的索引超出点集合范围，请检查传入的index是否符合预期");
                }
            }

            // Refresh only after KeyPoints, BezierInfo and the balance flags all include the new
            // point.
            e.Shape.RefreshKeyPoints();

            e.RefreshSelectionBox();
        }

        /// <summary>
        /// 在直线中插入点
        /// </summary>
        private static void InsertPointToLine(ShapeElement e, int index, Point p)
        {
            // 更新关键点的索引
            RefreshBezierIndexInfo(e.BezierInfo, index + 1, 1);

            // 计算插入的点的位置
            var nextIndex = index + 1 > e.KeyPoints.Count - 1 ? 0 : index + 1;
            // nextIndex wraps to 0 when index is the last point, so the closing segment of a shape
            // can be split too.
            var offset = e.KeyPoints[nextIndex] - e.KeyPoints[index];
            var maxNumber = 120; //切120段
            // Samples 121 evenly spaced points, both ends included, and keeps the one nearest p;
            // e.g. from (0,0) to (120,0) with p at (30.4,5) the step is 1 and (30,0) is chosen. On
            // a tie the earlier sample is kept.
            var sectionLength = offset.Length / maxNumber;
            offset.Normalize();
            var addPoint = new Point();
            var difference = 0.0;

            for (var i = 0; i <= maxNumber; i++)
            {
                var sectionPoint = offset * sectionLength * i;
                var positionPoint = e.KeyPoints[index] + sectionPoint;
                var differenceVector = positionPoint - p;
                if (i == 0 || difference > differenceVector.Length)
                {
                    addPoint = positionPoint;
                    difference = differenceVector.Length;
                }
            }

            e.KeyPoints.Insert(index + 1, addPoint);
        }

        /// <summary>
        /// 在二次贝塞尔中插入点
        /// </summary>
        private static void InsertPointToQuadratic(ShapeElement e, int index, Point p)
        {
            // endIndex wraps to 0 when this is the shape's closing segment.
            var endIndex = index + 2 > e.KeyPoints.Count - 1 ? 0 : index + 2;
            var targetInfo = GetCorrectQuadraticInfo(p, e.KeyPoints[index], e.KeyPoints[index + 1], e.KeyPoints[endIndex]);
            var t = targetInfo.Item2;
            var targetPoint = targetInfo.Item1;

            // De Casteljau split at t: newPoint1 and newPoint2 lie on the two control legs, and
            // targetPoint, the curve point at t, is their blend at t, so the two halves trace the
            // original curve.
            var newPoint1 = new Point((1 - t) * e.KeyPoints[index].X + t * e.KeyPoints[index + 1].X, (1 - t) * e.KeyPoints[index].Y + t * e.KeyPoints[index + 1].Y);
            var newPoint2 = new Point((1 - t) * e.KeyPoints[index + 1].X + t * e.KeyPoints[endIndex].X, (1 - t) * e.KeyPoints[index + 1].Y + t * e.KeyPoints[endIndex].Y);

            // Result is index, newPoint1, targetPoint, newPoint2, then the old end, which moves
            // from index+2 to index+4.
            e.KeyPoints[index + 1] = newPoint1;
            e.KeyPoints.Insert(index + 2, targetPoint);
            e.KeyPoints.Insert(index + 3, newPoint2);

            // Shift first, then add the new start at index+2; in the other order the new entry,
            // being at least index+2, would itself move by 2.
            RefreshBezierIndexInfo(e.BezierInfo, index + 2, 2);
            InsertBezierInfo(e.BezierInfo, new Dictionary<int, BezierType> { { index + 2, BezierType.Quadratic } });

            InsertBezierControlIndex(e.BezierInfo, index + 2);
        }

        /// <summary>
        /// 获取二分后的距离最近点和插入位置
        /// </summary>
        /// <param name="p0">起始点</param>
        /// <param name="p1">控制点</param>
        /// <param name="p2">结束点</param>
        private static Tuple<Point, double> GetCorrectQuadraticInfo(Point value, Point p0, Point p1, Point p2)
        {
            // Evaluates the curve at t = 0, 1/120, …, 1 and returns the sample nearest value with
            // its t, so the split lies on that grid; result is null only until the first sample
            // sets the minimum.
            var number = 120;
            Point? result = null;
            var t = 0.0;
            var difference = 0.0; //差值
            for (var i = 0; i <= number; i++)
            {
                var tSection = i * 1.0 / number;
                var pointX = p0.X * Math.Pow(1 - tSection, 2) + p1.X * 2 * tSection * (1 - tSection) + tSection * tSection * p2.X;
                var pointY = p0.Y * Math.Pow(1 - tSection, 2) + p1.Y * 2 * tSection * (1 - tSection) + tSection * tSection * p2.Y;
                var vectorPoint = new Point(pointX, pointY);
                var vectorDifference = (vectorPoint - value).Length;
                if (!result.HasValue || difference > vectorDifference)
                {
                    result = vectorPoint;
                    t = tSection; //插入位置
                    difference = vectorDifference;
                }
            }

            return new Tuple<Point, double>(result.Value, t);
        }

        /// <summary>
        /// 在三次贝塞尔中插入点
        /// </summary>
        private static void InsertPointToCubic(ShapeElement e, int index, Point p)
        {
            var endIndex = index + 3 > e.KeyPoints.Count - 1 ? 0 : index + 3;
            var targetInfo = GetCorrectCubicInfo(p, e.KeyPoints[index], e.KeyPoints[index + 1], e.KeyPoints[index + 2], e.KeyPoints[endIndex]);
            var t = targetInfo.Item2;
            var targetPoint = targetInfo.Item1;

            // P01点
            var newPoint1 = new Point(e.KeyPoints[index].X * (1 - t) + e.KeyPoints[index + 1].X * t, e.KeyPoints[index].Y * (1 - t) + e.KeyPoints[index + 1].Y * t);
            // P23点
            var newPoint2 = new Point(e.KeyPoints[index + 2].X * (1 - t) + e.KeyPoints[endIndex].X * t, e.KeyPoints[index + 2].Y * (1 - t) + e.KeyPoints[endIndex].Y * t);

            // P012点
            var newPoint3 = new Point(
                e.KeyPoints[index].X * Math.Pow(1 - t, 2) + e.KeyPoints[index + 1].X * 2 * (1 - t) * t + e.KeyPoints[index + 2].X * t * t,
                e.KeyPoints[index].Y * Math.Pow(1 - t, 2) + e.KeyPoints[index + 1].Y * 2 * (1 - t) * t + e.KeyPoints[index + 2].Y * t * t);
            // P123点
            var newPoint4 = new Point(
                e.KeyPoints[index + 1].X * Math.Pow(1 - t, 2) + e.KeyPoints[index + 2].X * 2 * (1 - t) * t + e.KeyPoints[endIndex].X * t * t,
                e.KeyPoints[index + 1].Y * Math.Pow(1 - t, 2) + e.KeyPoints[index + 2].Y * 2 * (1 - t) * t + e.KeyPoints[endIndex].Y * t * t);

            // The cubic becomes index, P01, P012, targetPoint and then targetPoint, P123, P23, old
            // end; the old end moves from index+3 to index+6.
            e.KeyPoints[index + 1] = newPoint1;
            e.KeyPoints[index + 2] = newPoint3;
            e.KeyPoints.Insert(index + 3, targetPoint);
            e.KeyPoints.Insert(index + 4, newPoint4);
            e.KeyPoints.Insert(index + 5, newPoint2);

            // Same order rule as the quadratic case: shift by 3, then add the cubic start at
            // index+3.
            RefreshBezierIndexInfo(e.BezierInfo, index + 3, 3);
            InsertBezierInfo(e.BezierInfo, new Dictionary<int, BezierType> { { index + 3, BezierType.Cubic } });

            InsertBezierControlIndex(e.BezierInfo, index + 3);
        }

        /// <summary>
        /// 获取二分后的距离最近点和插入位置
        /// </summary>
        private static Tuple<Point, double> GetCorrectCubicInfo(Point value, Point p0, Point p1, Point p2, Point p3)
        {
            // Same 121-sample nearest-point search as the quadratic version, using the cubic form.
            var number = 120;
            Point? result = null;
            var t = 0.0;
            var difference = 0.0; //差值
            for (var i = 0; i <= number; i++)
            {
                var tSection = i * 1.0 / number;
                var pointX = p0.X * Math.Pow(1 - tSection, 3) + p1.X * 3 * Math.Pow(1 - tSection, 2) * tSection + p2.X * 3 *
                    (1 - tSection) * Math.Pow(tSection, 2) + p3.X * Math.Pow(tSection, 3);
                var pointY = p0.Y * Math.Pow(1 - tSection, 3) + p1.Y * 3 * Math.Pow(1 - tSection, 2) * tSection + p2.Y * 3 *
                    (1 - tSection) * Math.Pow(tSection, 2) + p3.Y * Math.Pow(tSection, 3);
                var vectorPoint = new Point(pointX, pointY);
                var vectorDifference = (vectorPoint - value).Length;
                if (!result.HasValue || difference > vectorDifference)
                {
                    result = vectorPoint;
                    t = tSection; //插入位置
                    difference = vectorDifference;
                }
            }

            return new Tuple<Point, double>(result.Value, t);
        }

        /// <summary>
        /// Puts each pending key before the first larger entry of the ascending BezierIndexList and
        /// appends any keys not placed, so an empty list simply receives them all; a key equal to
        /// an existing entry goes after it and both remain.
        /// </summary>
        public static void InsertBezierInfo(BezierInfos bezierInfo, Dictionary<int, BezierType> indexes)
        {
            var keys = indexes.Keys.ToList();
            var values = indexes.Values.ToList();

            for (var i = 0; i < bezierInfo.BezierIndexList.Count; i++)
            {
                if (keys.Count < 1)
                {
                    return;
                }

                if (bezierInfo.BezierIndexList[i] > keys[0])
                {
                    bezierInfo.BezierIndexList.Insert(i, keys[0]);
                    bezierInfo.BezierTypes.Insert(i, values[0]);
                    // Together with the loop step this moves past both the new key and the entry
                    // it was placed before.
                    i++;
                    keys.RemoveAt(0);
                    values.RemoveAt(0);
                }
            }

            bezierInfo.BezierIndexList.AddRange(keys);
            bezierInfo.BezierTypes.AddRange(values);
        }

        [Obsolete]
        public static void InsertBezierControlIndex(BezierInfos bezierInfo, int i)
        {
            // Inserts i before the first larger ControlIndex entry to keep the list ascending; an
            // equal value goes after the existing one, and i is appended if nothing is larger.
            for (var j = 0; j < bezierInfo.ControlIndex.Count; j++)
            {
                if (bezierInfo.ControlIndex[j] > i)
                {
                    bezierInfo.ControlIndex.Insert(j, i);
                    return;
                }
            }

            bezierInfo.ControlIndex.Add(i);
        }

        [Obsolete]
        public static void RefreshBezierIndexInfo(BezierInfos bezierInfo, int editIndex, int num)
        {
            // Entries at or after editIndex move by num; e.g. [0, 3, 6] with editIndex 4 and num 2
            // becomes [0, 3, 8].
            for (var i = 0; i < bezierInfo.BezierIndexList.Count; i++)
            {
                if (bezierInfo.BezierIndexList[i] >= editIndex)
                {
                    bezierInfo.BezierIndexList[i] += num;
                }
            }

            for (var i = 0; i < bezierInfo.ControlIndex.Count; i++)
            {
                // ControlIndex is shifted the same way, except that an entry of 0 never moves,
                // even when editIndex is 0.
                if (bezierInfo.ControlIndex[i] >= editIndex && bezierInfo.ControlIndex[i] > 0)
                {
                    bezierInfo.ControlIndex[i] += num;
                }
            }
        }
    }
}
