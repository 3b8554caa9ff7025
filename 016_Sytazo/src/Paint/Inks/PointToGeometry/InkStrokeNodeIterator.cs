/*
 * Turns a stylus point collection into stroke nodes on demand. The stylus shape comes from a
 * thickness or from drawing attributes, and a pluggable converter maps each point's pressure
 * factor to a scale. Every public constructor chains to the private settings constructor first, so
 * the converter exists before the shape operations are created. The indexer checks positions,
 * reads point data through a cache that only grows in order, and builds each node from the current
 * and previous point. GetIteratorForNextSegment links consecutive collections by reusing the
 * previous segment's last point and sharing the same shape operations.
 */
using Sytazo.Internal.Ink;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Inks.PointToGeometry
{
    // 默认的Pressure转缩放系数转换器
    internal class DefaultPressureFactorToScaleConverter : IPressureFactorToScaleConverter
    {
        /// <summary>
        /// Passes the raw pressure factor straight to the internal static normalizer; this
        /// converter is used whenever the settings are null or give no converter.
        /// </summary>
        public float PressureFactorToScalePressureFactor(float pressureFactor)
        {
            return StrokeNodeIterator.GetNormalizedPressureFactor(pressureFactor);
        }
    }

    public class InkStrokeNodeIterator
    {
        private readonly List<StrokeNodeData> _cacheStylusPointList;
        private readonly StylusPointCollection _stylusPoints;
        private readonly StrokeNodeOperations _strokeNodeOperations;
        
        /// <summary>
        /// Builds only a circular shape; the point collection and the cache stay null, so Count
        /// returns 0 and any indexer call throws.
        /// </summary>
        private InkStrokeNodeIterator(double inkThickness) : this((InkStrokeRenderSettings)null)
        {
            _strokeNodeOperations = StrokeNodeOperations.CreateInstance(GetStylusShape(inkThickness));
        }
        
        public InkStrokeNodeIterator(StylusPointCollection stylusPoints, double inkThickness)
            : this((InkStrokeRenderSettings)null)
        {
            _stylusPoints = stylusPoints;
            var num = _stylusPoints.Count;
            // Capacity is the point count with a floor of 8, so 3 points reserve 8 slots; entries
            // are added only as nodes are read.
            _cacheStylusPointList = new List<StrokeNodeData>(Math.Max(num, 8));
            _strokeNodeOperations = StrokeNodeOperations.CreateInstance(GetStylusShape(inkThickness));
        }

        public InkStrokeNodeIterator(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes, [CanBeNull] InkStrokeRenderSettings settings = default)
            : this(settings)
        {
            _stylusPoints = stylusPoints;
            var num = _stylusPoints.Count;
            _cacheStylusPointList = new List<StrokeNodeData>(Math.Max(num, 8));
            // The shape comes from the tip, size and tip transform of the drawing attributes
            // rather than from a single thickness.
            _strokeNodeOperations = StrokeNodeOperations.CreateInstance(GetStylusShape(drawingAttributes));
        }

        private InkStrokeNodeIterator(InkStrokeRenderSettings settings = default)
        {
            // Falls back to the default converter when the settings or their converter are null.
            PressureFactorToScaleConverter = settings?.PressureFactorToScaleConverter ?? new DefaultPressureFactorToScaleConverter();
        }

        private IPressureFactorToScaleConverter PressureFactorToScaleConverter { get; }

        /// <summary>
        /// 通过指定Ink粗细度来创建IterProvider
        /// </summary>
        /// <param name="inkThickness"></param>
        /// <returns></returns>
        public static InkStrokeNodeIterator GetIterator(double inkThickness)
        {
            return new InkStrokeNodeIterator(inkThickness);
        }

        /// <summary>
        /// 通过指定Ink粗细度和StylusPointCollection来创建IterProvider。
        /// </summary>
        /// <param name="stylusPoints"></param>
        /// <param name="inkThickness"></param>
        /// <returns></returns>
        public static InkStrokeNodeIterator GetIterator(StylusPointCollection stylusPoints, double inkThickness)
        {
            return new InkStrokeNodeIterator(stylusPoints, inkThickness);
        }

        /// <summary>
        /// Used for follow-on segments, so they share the existing shape operations instead of
        /// building new ones.
        /// </summary>
        private InkStrokeNodeIterator(StylusPointCollection stylusPoints, StrokeNodeOperations strokeNodeOperations)
            : this((InkStrokeRenderSettings)null)
        {
            _stylusPoints = stylusPoints;
            _strokeNodeOperations = strokeNodeOperations;
            var num = _stylusPoints.Count;
            _cacheStylusPointList = new List<StrokeNodeData>(Math.Max(num, 8));
        }

        // 获取下一个片段的迭代器
        public InkStrokeNodeIterator GetIteratorForNextSegment(StylusPointCollection stylusPoints)
        {
            // Nothing is prepended when this iterator has no points or when either collection is
            // empty.
            if (_stylusPoints != null && _stylusPoints.Count > 0 && stylusPoints.Count > 0)
            {
                // StylusPoint is a struct, so this edits a copy of the next segment's first point.
                // The copy keeps that point's other values but takes the position and pressure of
                // this segment's last point, and inserting it changes the caller's collection. For
                // example, a last point at (10,20) and a next collection of 5 points give 6 points
                // starting at (10,20).
                var nextFirstPoint = stylusPoints[0];
                var currentLastPoint = _stylusPoints[_stylusPoints.Count - 1];
                nextFirstPoint.X = currentLastPoint.X;
                nextFirstPoint.Y = currentLastPoint.Y;
                nextFirstPoint.PressureFactor = currentLastPoint.PressureFactor;
                stylusPoints.Insert(0, nextFirstPoint);
            }

            return new InkStrokeNodeIterator(stylusPoints, _strokeNodeOperations);
        }

        private StrokeNodeData GetStrokeNodeData(int n)
        {
            StrokeNodeData strokeNodeData;
            // Cached entries are returned as they are. Other entries are built from the point and
            // its converted pressure, but stored only when n is exactly the next cache slot. With
            // 3 cached entries, n = 3 is added while n = 5 is rebuilt on every call, which keeps
            // each cache index equal to its point index.
            if (n < _cacheStylusPointList.Count)
            {
                strokeNodeData = _cacheStylusPointList[n];
            }
            else
            {
                var stylusPoint = _stylusPoints[n];
                strokeNodeData = new StrokeNodeData((Point)stylusPoint, GetNormalizedPressureFactor(stylusPoint.PressureFactor));
                if (n == _cacheStylusPointList.Count)
                {
                    _cacheStylusPointList.Add(strokeNodeData);
                }
            }

            return strokeNodeData;
        }

        [CanBeNull] private InkStrokeRenderSettings InkStrokeRenderSettings { get; }

        public int Count
        {
            get
            {
                if (_stylusPoints == null)
                {
                    return 0;
                }

                return _stylusPoints.Count;
            }
        }

        internal StrokeNode this[int index]
        {
            // The first node has no predecessor, which is marked by -1; every other node pairs
            // with the point just before it.
            get { return this[index, index == 0 ? -1 : index - 1]; }
        }

        internal StrokeNode this[int index, int previousIndex]
        {
            get
            {
                // previousIndex must lie in [-1, index), so a node can only look backward.
                if (_stylusPoints == null || index < 0 || index >= _stylusPoints.Count || previousIndex < -1 ||
                    previousIndex >= index)
                {
                    throw new IndexOutOfRangeException();
                }

                // The node receives previousIndex + 1, the current point data, the previous data
                // (or StrokeNodeData.Empty when there is none), and whether index is the last
                // point.
                return new StrokeNode(_strokeNodeOperations,
                    previousIndex + 1,
                    GetStrokeNodeData(index),
                    previousIndex == -1 ? StrokeNodeData.Empty : GetStrokeNodeData(previousIndex),
                    index == _stylusPoints.Count - 1
                );
            }
        }

        /// <summary>
        /// 将Pressure转换为缩放系数
        /// </summary>
        /// <param name="stylusPointPressureFactor"></param>
        /// <returns></returns>
        private float GetNormalizedPressureFactor(float stylusPointPressureFactor)
        {
            return PressureFactorToScaleConverter.PressureFactorToScalePressureFactor(stylusPointPressureFactor);
        }

        private static StylusShape GetStylusShape(double inkThickness)
        {
            // A circle whose diameter is the thickness, with no rotation.
            return new EllipseStylusShape(inkThickness, inkThickness, 0);
        }

        private static StylusShape GetStylusShape(DrawingAttributes drawingAttribute)
        {
            // Rectangle tips get a rectangle shape; any other tip value gives an ellipse of the
            // same width and height.
            var stylusShape = drawingAttribute.StylusTip == StylusTip.Rectangle
                ? new RectangleStylusShape(drawingAttribute.Width, drawingAttribute.Height)
                : (StylusShape)new EllipseStylusShape(drawingAttribute.Width, drawingAttribute.Height, 0);
            stylusShape.Transform = drawingAttribute.StylusTipTransform;
            return stylusShape;
        }
    }
}
