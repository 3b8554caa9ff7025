/*
 * Turns a stylus point collection plus drawing attributes into one filled StreamGeometry and can
 * also draw it. RenderInk picks the brush and debug mode. BuildGeometry wraps the points in an
 * InkStrokeNodeIterator configured by the settings. GetGeometry walks the nodes with a three-node
 * window (previous, current, next). It drops or merges nodes whose bounds are nearly contained in
 * a neighbour, and it emits outline figures whenever size or direction changes enough. The angle
 * helpers at the end measure direction in degrees for that walk.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Internal.Ink;
using static Sytazo.Internal.Ink.StrokeRenderer;

namespace Sytazo.Paint.Inks.PointToGeometry;

public class InkStrokeRender
{
    #region Method

    /// <summary>
    /// 初始化墨迹渲染器
    /// </summary>
    public InkStrokeRender()
    {
    }

    /// <summary>
    /// With the parameterless constructor the settings stay null; debug mode then defaults to off
    /// and the iterator receives null settings.
    /// </summary>
    public InkStrokeRender(InkStrokeRenderSettings settings)
    {
        InkStrokeRenderSettings = settings;
    }

    /// <summary>
    /// 渲染墨迹
    /// </summary>
    /// <param name="drawingContext">画布</param>
    /// <param name="stylusPoints">墨迹点集</param>
    /// <param name="drawingAttributes">画笔属性</param>
    /// <param name="brush">画笔</param>
    /// <param name="shouldDrawDebugRender">是否应该渲染 Debug 信息, null 则以 <see cref="InkStrokeRenderSettings.IsInDebugMode"/> 属性为准</param>
    public void RenderInk(DrawingContext drawingContext, StylusPointCollection stylusPoints,
        DrawingAttributes drawingAttributes, Brush? brush = null, bool? shouldDrawDebugRender = null)
    {
        // Debug resolution: an explicit argument wins, then the settings flag, then false. For
        // example, passing null with settings whose IsInDebugMode is true turns debug drawing on.
        var rend = shouldDrawDebugRender ?? InkStrokeRenderSettings?.IsInDebugMode ?? false;
        InkStrokeRenderDebugInfo? debugInfo = default;
        DrawingVisual? debugVisual = null;
        DrawingContext? debugDC = null;
        if (brush == null)
        {
            brush = new SolidColorBrush(drawingAttributes.Color);
        }

        // Debug output goes into a separate DrawingVisual with feedback size 1, so it can be
        // layered over the ink after the geometry is filled.
        if (rend)
        {
            debugVisual = new DrawingVisual();
            debugDC = debugVisual.RenderOpen();
            debugInfo = new InkStrokeRenderDebugInfo(debugDC, 1);
        }

        var geometry = BuildGeometry(stylusPoints, drawingAttributes, debugInfo);
        drawingContext.DrawGeometry(brush, null, geometry);
        if (rend)
        {
            // The visual's context must be closed before its Drawing is read; until Close the
            // debug content is not committed.
            debugDC!.Close();

            drawingContext.DrawDrawing(debugVisual!.Drawing);
        }
    }

    /// <summary>
    /// 通过输入的点集和属性构建几何路径，不做渲染
    /// </summary>
    /// <param name="stylusPoints">点集</param>
    /// <param name="drawingAttributes">属性</param>
    /// <param name="debugInfo">调试信息</param>
    /// <returns>几何路径</returns>
    public Geometry BuildGeometry(StylusPointCollection stylusPoints, DrawingAttributes drawingAttributes,
        in InkStrokeRenderDebugInfo? debugInfo = default)
    {
        // Without debug info the feedback size is 0 and feedback is off.
        InkStrokeNodeIterator iterator = new InkStrokeNodeIterator(stylusPoints, drawingAttributes,
            this.InkStrokeRenderSettings);
        return GetGeometry(iterator, drawingAttributes, debugInfo?.DebugDrawingContext,
            debugInfo?.FeedbackSize ?? 0, debugInfo is not null);
    }

    /// <summary>
    /// 获取几何路径
    /// </summary>
    /// <param name="iterator">点迭代器</param>
    /// <param name="drawingAttributes">画笔属性</param>
    /// <param name="debugDC">调试信息绘图上下文</param>
    /// <param name="feedbackSize">反馈大小</param>
    /// <param name="showFeedback">显示反馈</param>
    /// <returns>几何路径</returns>
    public Geometry GetGeometry(InkStrokeNodeIterator iterator, DrawingAttributes drawingAttributes,
        DrawingContext? debugDC = null, double feedbackSize = 0, bool showFeedback = false)
    {

            // Nonzero fill keeps regions covered by several figures of the same winding filled,
            // such as a node contour laid over the outline.
            StreamGeometry geometry = new StreamGeometry {FillRule = FillRule.Nonzero};
        using (StreamGeometryContext context = geometry.Open())
        {
            Rect previousQuadBounds = Rect.Empty;
            StrokeNode nilStrokeNode = default;
            StrokeNode previousNode = nilStrokeNode;
            StrokeNode currentNode = nilStrokeNode;
            StrokeNode nextNode = nilStrokeNode;
            Rect currentQuadBounds = previousQuadBounds;
            Rect nextQuadBounds = previousQuadBounds;
            // The containment threshold for later nodes is 95 plus a quarter of the larger pen
            // dimension, with the addition capped just under 5, so it lies between 95 and
            // 99.99999. A pen whose larger side is 8 gives 95 + 2 = 97; a side of 20 or more gives
            // 99.99999, the same value the first pass uses.
            double bigSize = 95;
            double size = Math.Max(drawingAttributes.Height, drawingAttributes.Width);
            bigSize += Math.Min(4.99999, size / 20 * 5);
            double lastAngle = double.MinValue;
            bool isFirstLoop = true;
            // abPoints and dcPoints hold the two sides of the outline being built and stay filled
            // across nodes until a break. An empty abPoints means no outline is open yet.
            // tempPoints is scratch space for contours and is cleared after each use.
            List<Point> abPoints = new List<Point>();
            List<Point> dcPoints = new List<Point>();
            List<Point> tempPoints = new List<Point>(4);
            int nodeCount = iterator.Count;
            int nodeIndex = 0;
            int previousIndex = -1;
            // The window shifts because previous is cleared after each node is handled, so the
            // next pass moves current into previous and next into current and reads one new node.
            // With zero nodes the loop never runs and the geometry is empty. With one node only
            // previous is filled, and the tail draws its contour.
            while (nodeIndex < nodeCount)
            {
                if (!previousNode.IsValid)
                {
                    if (currentNode.IsValid)
                    {
                        previousNode = currentNode;
                        previousQuadBounds = currentQuadBounds;
                        currentNode = nilStrokeNode;
                    }
                    else
                    {
                        // This branch is reached only for the first node, and it is the only place
                        // previousIndex advances by itself, from -1 to 0.
                        previousNode = iterator[nodeIndex++, previousIndex++];
                        previousQuadBounds = previousNode.GetBounds();
                        continue;
                    }
                }

                if (!currentNode.IsValid)
                {
                    if (nextNode.IsValid)
                    {
                        currentNode = nextNode;
                        currentQuadBounds = nextQuadBounds;
                        nextNode = nilStrokeNode;
                    }
                    else
                    {
                        currentNode = iterator[nodeIndex++, previousIndex];
                        currentQuadBounds = currentNode.GetBounds();
                        // A new current node is compared with previous. If the test reports
                        // Intersection, current is folded into previous, which is re-read with the
                        // union of both bounds, and current is discarded. If previous contains
                        // current, current is dropped. Otherwise current is accepted and
                        // previousIndex moves to it.
                        RectCompareResult previousToCurrentContainResult =
                            StrokeRenderer.FuzzyContains(currentQuadBounds, previousQuadBounds,
                                isFirstLoop ? 99.99999 : bigSize);
                        if (previousToCurrentContainResult == RectCompareResult.Intersection)
                        {
                            previousNode = iterator[nodeIndex - 1, previousNode.Index - 1];
                            previousQuadBounds = Rect.Union(currentQuadBounds, previousQuadBounds);
                            currentNode = nilStrokeNode;
                            previousIndex = nodeIndex - 1;
                            continue;
                        }

                        if (previousToCurrentContainResult == RectCompareResult.Rect2ContainsRect1)
                        {
                            currentNode = nilStrokeNode;
                            continue;
                        }

                        previousIndex = nodeIndex - 1;
                        continue;
                    }
                }

                if (!nextNode.IsValid)
                {
                    // The next node is tested against both current and previous with the same
                    // thresholds.
                    nextNode = iterator[nodeIndex++, previousIndex];
                    nextQuadBounds = nextNode.GetBounds();
                    RectCompareResult currentToNextContainResult =
                        StrokeRenderer.FuzzyContains(nextQuadBounds, currentQuadBounds,
                            isFirstLoop ? 99.99999 : bigSize);
                    RectCompareResult previousToNextContainResult =
                        StrokeRenderer.FuzzyContains(nextQuadBounds, previousQuadBounds,
                            isFirstLoop ? 99.99999 : bigSize);
                    // While still on the first pass, a next node that overlaps both earlier nodes
                    // closes any open outline and restarts the window from the node just read,
                    // clearing current and next.
                    if (isFirstLoop &&
                        currentToNextContainResult == RectCompareResult.Intersection &&
                        previousToNextContainResult == RectCompareResult.Intersection)
                    {
                        if (abPoints.Count > 0)
                        {
                            currentNode.GetPointsAtEndOfSegment(abPoints, dcPoints);
                            StrokeRenderer.ReverseDCPointsRenderAndClear(
                                context, abPoints, dcPoints, tempPoints, true, true);
                        }

                        previousNode = iterator[nodeIndex - 1, previousNode.Index - 1];
                        previousQuadBounds = previousNode.GetBounds();
                        currentNode = nilStrokeNode;
                        nextNode = nilStrokeNode;
                        previousIndex = nodeIndex - 1;
                        continue;
                    }

                    // A next node overlapping current is merged into current only when its
                    // connecting quad is non-empty. Either way it is discarded, and lastAngle is
                    // reset so that the direction is measured again from previous to current.
                    if (currentToNextContainResult == RectCompareResult.Intersection)
                    {
                        nextNode = iterator[nodeIndex - 1, currentNode.Index - 1];
                        if (!nextNode.GetConnectingQuad().IsEmpty)
                        {
                            currentNode = nextNode;
                            currentQuadBounds = Rect.Union(nextQuadBounds, currentQuadBounds);
                            previousIndex = nodeIndex - 1;
                        }

                        nextNode = nilStrokeNode;
                        lastAngle = double.MinValue;
                        continue;
                    }

                    if (currentToNextContainResult == RectCompareResult.Rect2ContainsRect1)
                    {
                        nextNode = nilStrokeNode;
                        continue;
                    }

                    previousIndex = nodeIndex - 1;
                }

                // intersects compares previous with next, skipping current. It decides whether the
                // first node is drawn as its own contour and whether a sharp turn breaks the
                // outline.
                bool intersects = previousQuadBounds.IntersectsWith(nextQuadBounds);
                if (abPoints.Count == 0)
                {
                    if (isFirstLoop && intersects)
                    {
                        previousNode.GetContourPoints(tempPoints);
                        StrokeRenderer.AddFigureToStreamGeometryContext(context, tempPoints, previousNode.IsEllipse);
                        tempPoints.Clear();
                    }

                    currentNode.GetPointsAtStartOfSegment(abPoints, dcPoints);
                    isFirstLoop = false;
                }

                if (lastAngle == double.MinValue)
                {
                    lastAngle = GetAngleBetween(previousNode.Position, currentNode.Position);
                }

                double angleDelta = GetAngleDeltaFromLast(currentNode.Position, nextNode.Position, ref lastAngle);
                // A turn of more than 90 and less than 270 degrees counts as a reversal. A turn of
                // more than 30 and less than 330 forces a break only when previous and next
                // overlap and the next node's pressure factor is not 1.
                bool angleRisePath = Math.Abs(angleDelta) is > 90 and < 270,
                    needHoldPath = intersects && nextNode.PressureFactor != 1 &&
                                   Math.Abs(angleDelta) is > 30 and < 330;
                double currentArea = currentQuadBounds.Height * currentQuadBounds.Width;
                double lastArea = nextQuadBounds.Height * nextQuadBounds.Width;
                bool boundChanged = currentArea != lastArea ||
                                    currentArea != previousQuadBounds.Height * previousQuadBounds.Width;
                bool nodeSizeMayChanged = false;
                if (intersects && boundChanged)
                {
                    // This is the ratio of the smaller to the larger of the current and next
                    // areas. Areas 100 and 81 give 0.81, which marks a size change, while 100 and
                    // 95 give 0.95, which does not.
                    double boundsRatio = Math.Min(currentArea, lastArea) / Math.Max(currentArea, lastArea);
                    if (boundsRatio <= 0.9)
                    {
                        nodeSizeMayChanged = true;
                    }
                }

                // Nothing is emitted when size and direction are unchanged and nodes remain, so
                // straight runs of equal nodes add no points. On a break the outline is closed
                // through current's end points, and after a size change current's contour is also
                // added as a separate figure.
                if (boundChanged || angleDelta != 0 || nodeIndex >= nodeCount)
                {
                    if ((intersects && needHoldPath) || nodeSizeMayChanged || angleRisePath)
                    {
                        currentNode.GetPointsAtEndOfSegment(abPoints, dcPoints);
                        StrokeRenderer.ReverseDCPointsRenderAndClear(
                            context, abPoints, dcPoints, tempPoints, true, true);
                        if (nodeSizeMayChanged)
                        {
                            currentNode.GetContourPoints(tempPoints);
                            StrokeRenderer.AddFigureToStreamGeometryContext(
                                context, tempPoints, currentNode.IsEllipse);
                            tempPoints.Clear();
                        }
                    }
                    else
                    {
                        bool missingIntersection;
                        // Otherwise next extends the open outline through the turn; when it
                        // reports a missing intersection, the outline is closed at current
                        // instead.
                        nextNode.GetPointsAtMiddleSegment(currentNode, angleDelta,
                            abPoints, dcPoints, out missingIntersection);
                        if (missingIntersection)
                        {
                            currentNode.GetPointsAtEndOfSegment(abPoints, dcPoints);
                            StrokeRenderer.ReverseDCPointsRenderAndClear(
                                context, abPoints, dcPoints, tempPoints, true, true);
                        }
                    }
                }

                previousNode = nilStrokeNode;
                previousQuadBounds = Rect.Empty;
            }

            // This handles nodes left in the window when input runs out. A pending outline is
            // closed with end points, two nodes with no outline are rendered as a pair, and a lone
            // node is drawn as its contour.
            if (previousNode.IsValid)
            {
                if (currentNode.IsValid)
                {
                    if (abPoints.Count > 0)
                    {
                        currentNode.GetPointsAtEndOfSegment(abPoints, dcPoints);
                        StrokeRenderer.ReverseDCPointsRenderAndClear(
                            context, abPoints, dcPoints, tempPoints, true, false);
                    }
                    else
                    {
                        StrokeRenderer.RenderTwoStrokeNodes(
                            context, previousNode, previousQuadBounds, currentNode, currentQuadBounds,
                            abPoints, dcPoints, tempPoints);
                    }
                }
                else
                {
                    previousNode.GetContourPoints(abPoints);
                    StrokeRenderer.AddFigureToStreamGeometryContext(context, abPoints, previousNode.IsEllipse);
                }
            }
            else if (currentNode.IsValid && nextNode.IsValid)
            {
                if (abPoints.Count > 0)
                {
                    nextNode.GetPointsAtEndOfSegment(abPoints, dcPoints);
                    StrokeRenderer.ReverseDCPointsRenderAndClear(
                        context, abPoints, dcPoints, tempPoints, true, false);
                    // The last node's contour is added on top only when its bounds meet current's
                    // at the looser threshold of 70.
                    if (StrokeRenderer.FuzzyContains(nextQuadBounds, currentQuadBounds, 70) !=
                        RectCompareResult.NoItersection)
                    {
                        nextNode.GetContourPoints(tempPoints);
                        StrokeRenderer.AddFigureToStreamGeometryContext(context, tempPoints, nextNode.IsEllipse);
                    }
                }
                else
                {
                    StrokeRenderer.RenderTwoStrokeNodes(
                        context, currentNode, currentQuadBounds, nextNode, nextQuadBounds, abPoints, dcPoints, tempPoints);
                }
            }
        }

        return geometry;
    }

    #endregion

    #region Property

    private InkStrokeRenderSettings InkStrokeRenderSettings { get; }

    #endregion

    #region Helper

    private static void AddPolylineFigureToStreamGeometryContext(StreamGeometryContext context, List<Point> abPoints, List<Point> dcPoints)
    {
        context.BeginFigure(abPoints[0], isFilled: true, isClosed: true);
        context.PolyLineTo(abPoints, isStroked: true, isSmoothJoin: true);
        context.PolyLineTo(dcPoints, isStroked: true, isSmoothJoin: true);
    }

	private static void AddArcToFigureToStreamGeometryContext(StreamGeometryContext context, List<Point> abPoints, List<Point> dcPoints, List<Point> polyLinePoints)
	{
		if (abPoints.Count == 0 || dcPoints.Count == 0)
		{
			return;
		}

		context.BeginFigure(abPoints[0], isFilled: true, isClosed: true);
		for (int loopIndex = 0; loopIndex < 2; ++loopIndex)
		{
			List<Point> loopedPoints = loopIndex == 0 ? abPoints : dcPoints;
			for (int pointsIndex = loopIndex == 0 ? 1 : 0; pointsIndex < loopedPoints.Count; ++pointsIndex)
			{
				Point point = loopedPoints[pointsIndex];
				if (point == StrokeRenderer.ArcToMarker)
				{
					if (polyLinePoints.Count > 0)
					{
						context.PolyLineTo(polyLinePoints, isStroked: true, isSmoothJoin: true);
						polyLinePoints.Clear();
					}
					if (pointsIndex + 2 < loopedPoints.Count)
					{
						var sizePoint = loopedPoints[pointsIndex + 1];
						var size = new Size(sizePoint.X / 2, sizePoint.Y / 2);
						var toPoint = loopedPoints[pointsIndex + 2];
						SweepDirection sweepDirection = SweepDirection.Clockwise;
						bool isLargeArc = false;
						context.ArcTo(toPoint, size, 0, isLargeArc, sweepDirection, isStroked: true, isSmoothJoin: true);
					}

					pointsIndex += 2;
				}
				else
				{
					polyLinePoints.Add(point);
				}
			}

			if (polyLinePoints.Count > 0)
			{
				context.PolyLineTo(polyLinePoints, isStroked: true, isSmoothJoin: true);
				polyLinePoints.Clear();
			}
		}
	}

    private static double GetAngleDeltaFromLast(Point previousPosition, Point currentPosition, ref double lastAngle)
    {
        double angleDelta = 0;
        // Coordinates are scaled by 1000 and truncated, so a move below 0.001 on both axes counts
        // as no move: the delta is 0 and lastAngle is left unchanged.
        double dx = currentPosition.X * 1000 - previousPosition.X * 1000;
        double dy = currentPosition.Y * 1000 - previousPosition.Y * 1000;
        if (((long)dx == 0) && ((long)dy == 0))
        {
            return angleDelta;
        }

        double angle = GetAngleBetween(previousPosition, currentPosition);
        // Wrap-around across 0 degrees: a last angle of 350 and a new one of 10 give 350 - 370 =
        // -20, and last 10 with new 350 give 360 + 10 - 350 = 20. Any other pair is a plain
        // difference, e.g. 100 then 40 gives 60.
        if (lastAngle >= 270 && angle <= 90)
        {
            angleDelta = lastAngle - (360 + angle);
        }
        else if (lastAngle <= 90 && angle >= 270)
        {
            angleDelta = 360 + lastAngle - angle;
        }
        else
        {
            angleDelta = lastAngle - angle;
        }

        lastAngle = angle;
        return angleDelta;
    }

    /// <summary>
    /// Returns the direction from the first point to the second in degrees, from 0 up to but not
    /// including 360. It is measured from +X toward +Y, which points down in WPF coordinates.
    /// Near-zero moves return 0.
    /// </summary>
    private static double GetAngleBetween(Point previousPosition, Point currentPosition)
    {
        double angle = 0;
        double dx = currentPosition.X * 1000 - previousPosition.X * 1000;
        double dy = currentPosition.Y * 1000 - previousPosition.Y * 1000;
        if (((long)dx == 0) && ((long)dy == 0))
        {
            return angle;
        }

        if (dx == 0)
        {
            if (dy == 0)
            {
                angle = 0;
            }
            else if (dy > 0)
            {
                angle = Math.PI / 2;
            }
            else
            {
                angle = Math.PI * 3 / 2;
            }
        }
        else if (dy == 0)
        {
            if (dx > 0)
            {
                angle = 0.0;
            }
            else
            {
                angle = Math.PI;
            }
        }
        else if (dx < 0)
        {
            // Atan only covers -90 to 90 degrees, so left-pointing moves add 180 and up-right
            // moves add 360. For example, dx -1 and dy 1 give -45 + 180 = 135.
            angle = Math.Atan(dy / dx) + Math.PI;
        }
        else if (dy < 0)
        {
            angle = Math.Atan(dy / dx) + 2 * Math.PI;
        }
        else
        {
            angle = Math.Atan(dy / dx);
        }

        angle = angle * 180 / Math.PI;
        return angle;
    }

    #endregion
}
