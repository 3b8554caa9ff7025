/*
 * Suggests a snap for one rectangle so that its gaps to nearby elements come out even. On each
 * axis it takes the other element rectangles that share its band on the cross axis. It then
 * proposes a shift that makes the gap on one side equal the gap on the other side, or equal a gap
 * already found between neighbouring elements. Align runs SingleAlign once per axis, with selector
 * lambdas that swap left/right and top/bottom, and wraps each result as an offset plus spacing
 * markers. RectSpaceComparison sorts the candidates nearest-gap first, so the closest neighbours
 * are matched first. Both the tolerance (AlignThreshold) and the candidates (ElementBoundsList)
 * are read on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Features.Mathematics;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public class ElementSpacingAligner : LengthAligner
    {
        #region Align
        /// <summary>
        /// Each axis is solved on its own, so a horizontal snap and a vertical snap can be
        /// suggested together, or only one of them, or neither.
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            IntegerPreciseRect preciseBounds = PreciseFactory.Convert(bounds);
            // Horizontal pass: left and right are the main-axis edges and top and bottom decide
            // which elements count as neighbours; markers on the min edge use the left corners and
            // markers on the max edge use the right corners.
            SingleAlign(preciseBounds, Orientation.Horizontal, 
                r => r.GetLeft(), r => r.GetRight(), r => r.GetTop(), r => r.GetBottom(), 
                r => r.TopLeft, r => r.BottomLeft, r => r.TopRight, r => r.BottomRight,
                out IntegerPreciseDouble? hOffset, out List<AlignmentData> hList);
            // Vertical pass: the same selectors with the axes swapped, so top and bottom are the
            // main-axis edges and the markers use the top and bottom corner pairs.
            SingleAlign(preciseBounds, Orientation.Vertical,
                r => r.GetTop(), r => r.GetBottom(), r => r.GetLeft(), r => r.GetRight(),
                r => r.TopLeft, r => r.TopRight, r => r.BottomLeft, r => r.BottomRight,
                out IntegerPreciseDouble? vOffset, out List<AlignmentData> vList);
            // A null offset means no spacing match on that axis, and it gives an empty
            // SingleAlignResult instead of a zero offset.
            SingleAlignResult hResult = hOffset == null ? new SingleAlignResult() : new SingleAlignResult(hOffset.Value.ToDouble(), hList);
            SingleAlignResult vResult = vOffset == null ? new SingleAlignResult() : new SingleAlignResult(vOffset.Value.ToDouble(), vList);
            return new AlignResult(hResult, vResult);
        }
        #endregion

        #region Private Method
        /// <summary>
        /// singleOffset is the amount to add to the rectangle along the axis, where positive moves
        /// it toward the max edge; singleDataList collects the spacing markers to draw.
        /// </summary>
        private void SingleAlign(IntegerPreciseRect bounds, Orientation orientation,
            Func<IntegerPreciseRect, IntegerPreciseDouble> boundsMin, Func<IntegerPreciseRect, IntegerPreciseDouble> boundsMax,
            Func<IntegerPreciseRect, IntegerPreciseDouble> boundsFilterMin, Func<IntegerPreciseRect, IntegerPreciseDouble> boundsFilterMax,
            Func<IntegerPreciseRect, IntegerPrecisePoint> boundsMinPoint1, Func<IntegerPreciseRect, IntegerPrecisePoint> boundsMinPoint2,
            Func<IntegerPreciseRect, IntegerPrecisePoint> boundsMaxPoint1, Func<IntegerPreciseRect, IntegerPrecisePoint> boundsMaxPoint2,
            out IntegerPreciseDouble? singleOffset, out List<AlignmentData> singleDataList)
        {
            IntegerPreciseDouble preciseThreshold = PreciseFactory.Convert(AlignThreshold);
            singleOffset = null;
            singleDataList = new List<AlignmentData> { };

            // Keeps elements that overlap the band of bounds on the cross axis, allowing one
            // threshold of slack. It drops any element that straddles the min or max edge of
            // bounds, because such an element has no gap to that edge.
            List<IntegerPreciseRect> elementRectList = ElementBoundsList.Where(x => boundsFilterMin(x) < boundsFilterMax(bounds) + preciseThreshold &&
                                                                                    boundsFilterMax(x) > boundsFilterMin(bounds) - preciseThreshold &&
                                                                                    !(boundsMin(x) < boundsMin(bounds) && boundsMax(x) > boundsMin(bounds)) &&
                                                                                    !(boundsMin(x) < boundsMax(bounds) && boundsMax(x) > boundsMax(bounds))).ToList();
            // Nearest gap first, so later passes and FirstOrDefault pick the closest neighbours;
            // List.Sort is unstable, so the order of elements tied within the dead zone is not
            // fixed.
            elementRectList.Sort((rect1, rect2) => RectSpaceComparison(bounds, rect1, rect2, boundsMin, boundsMax));

            // An element that is narrowly near both edges of a small bounds can land in both
            // lists; the loop below skips such elements.
            List<IntegerPreciseRect> minSpaceRectList = elementRectList.Where(x => boundsMax(x) < boundsMin(bounds) + preciseThreshold).ToList();
            List<IntegerPreciseRect> maxSpaceRectList = elementRectList.Where(x => boundsMin(x) > boundsMax(bounds) - preciseThreshold).ToList();

            IntegerPreciseDouble? minSpace = null;
            IntegerPreciseDouble? maxSpace = null;

            // Simplest case: exactly one neighbour on each side, so the rectangle can be centred
            // between them.
            if (minSpaceRectList.Count == 1 && maxSpaceRectList.Count == 1)
            {
                IntegerPreciseDouble minSpaceRect = boundsMin(bounds) - boundsMax(minSpaceRectList.First());
                IntegerPreciseDouble maxSpaceRect = boundsMin(maxSpaceRectList.First()) - boundsMax(bounds);
                // The two gaps must differ by less than two thresholds for the centring snap to
                // apply.
                if (IntegerPreciseMath.Abs(minSpaceRect - maxSpaceRect) < preciseThreshold + preciseThreshold)
                {
                    // If the int conversions give a min-side gap of 10 and a max-side gap of 14,
                    // the offset is (14 - 10) / 2 = 2 and both gaps become 12. Integer division
                    // truncates odd differences.
                    singleOffset = PreciseFactory.Create(((int)maxSpaceRect - (int)minSpaceRect) / 2);
                    IntegerPreciseDouble space = PreciseFactory.Create(((int)maxSpaceRect + (int)minSpaceRect) / 2);
                    minSpace = space;
                    maxSpace = space;
                }
            }
            else
            {
                // Otherwise it tries to match the gap to each candidate, nearest first, against a
                // gap between two elements that lie on the same side.
                foreach (IntegerPreciseRect rect in elementRectList)
                {
                    bool isMinSpace = boundsMax(rect) < boundsMin(bounds) + preciseThreshold;
                    bool isMaxSpace = boundsMin(rect) > boundsMax(bounds) - preciseThreshold;
                    if (isMinSpace != isMaxSpace)
                    {
                        // The gap between bounds and this candidate, taken on whichever side the
                        // candidate is.
                        IntegerPreciseDouble space = isMinSpace ? boundsMin(bounds) - boundsMax(rect) : boundsMin(rect) - boundsMax(bounds);
                        IntegerPreciseDouble lowestThreshold = preciseThreshold;
                        if (minSpace == null)
                        {
                            // For each farther element i, it walks back through nearer elements j
                            // until the gap between j and i reaches space or the list runs out.
                            // That gap is the one to compare.
                            for (int i = 1; i < minSpaceRectList.Count; i++)
                            {
                                IntegerPreciseDouble listSpace = PreciseFactory.MinValue;
                                int j = i - 1;
                                while (listSpace < space && j >= 0)
                                {
                                    listSpace = boundsMin(minSpaceRectList[j]) - boundsMax(minSpaceRectList[i]);
                                    j--;
                                }
                                // Undoes the last decrement, so j points at the element whose gap
                                // was computed last.
                                j++;
                                IntegerPreciseDouble threshold = IntegerPreciseMath.Abs(listSpace - space);
                                if (threshold < lowestThreshold - preciseThreshold)
                                {
                                    lowestThreshold = threshold;
                                }
                                // While lowestThreshold keeps its starting value, a gap between
                                // elements is accepted when it is within two thresholds of space.
                                if (threshold < lowestThreshold + preciseThreshold)
                                {
                                    // Only the first match fixes minSpace, but every match adds a
                                    // marker and overwrites singleOffset, so the last match
                                    // decides the offset.
                                    if (minSpace == null)
                                    {
                                        minSpace = listSpace;
                                    }
                                    // The sign of the offset depends on whether any element exists
                                    // on the max side.
                                    singleOffset = maxSpaceRectList.Any() ? space - listSpace : listSpace - space;
                                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(minSpaceRectList[i]), boundsMaxPoint2(minSpaceRectList[i]),
                                        boundsMinPoint1(minSpaceRectList[j]), boundsMinPoint2(minSpaceRectList[j])));
                                }
                            }
                        }
                        // The same search among the max-side elements, with the gap measured from
                        // j to i in the other direction. It shares lowestThreshold with the
                        // min-side search above.
                        if (maxSpace == null)
                        {
                            for (int i = 1; i < maxSpaceRectList.Count; i++)
                            {
                                IntegerPreciseDouble listSpace = PreciseFactory.MinValue;
                                int j = i - 1;
                                while (listSpace < space && j >= 0)
                                {
                                    listSpace = boundsMin(maxSpaceRectList[i]) - boundsMax(maxSpaceRectList[j]);
                                    j--;
                                }
                                j++;
                                IntegerPreciseDouble threshold = IntegerPreciseMath.Abs(listSpace - space);
                                if (threshold < lowestThreshold - preciseThreshold)
                                {
                                    lowestThreshold = threshold;
                                }
                                if (threshold < lowestThreshold + preciseThreshold)
                                {
                                    if (maxSpace == null)
                                    {
                                        maxSpace = listSpace;
                                    }
                                    singleOffset = minSpaceRectList.Any() ? listSpace - space : space - listSpace;
                                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(maxSpaceRectList[j]), boundsMaxPoint2(maxSpaceRectList[j]),
                                        boundsMinPoint1(maxSpaceRectList[i]), boundsMinPoint2(maxSpaceRectList[i])));
                                }
                            }
                        }
                        // Once a spacing is found on both sides, farther candidates are not
                        // examined.
                        if (minSpace != null && maxSpace != null)
                        {
                            break;
                        }
                    }
                }
            }

            // When only the max side matched and one element sits on the min side, its gap to
            // bounds is also snapped to maxSpace if within one threshold. For example, maxSpace 12
            // and a min-side gap of 11 give offset 1.
            if (minSpace == null && maxSpace != null && minSpaceRectList.Count == 1)
            {
                IntegerPreciseRect otherRect = minSpaceRectList.First();
                IntegerPreciseDouble space = boundsMin(bounds) - boundsMax(otherRect);
                if (IntegerPreciseMath.Abs(space - maxSpace!.Value) < preciseThreshold)
                {
                    minSpace = space;
                    singleOffset = (maxSpace - space);
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(otherRect), boundsMaxPoint2(otherRect),
                                        boundsMinPoint1(bounds), boundsMinPoint2(bounds)));
                }
            }
            // The mirror case: the single max-side gap is snapped to minSpace, and moving toward
            // the max edge shrinks that gap.
            if (maxSpace == null && minSpace != null && maxSpaceRectList.Count == 1)
            {
                IntegerPreciseRect otherRect = maxSpaceRectList.First();
                IntegerPreciseDouble space = boundsMin(otherRect) - boundsMax(bounds);
                if (IntegerPreciseMath.Abs(space - minSpace!.Value) < preciseThreshold)
                {
                    maxSpace = space;
                    singleOffset = space - minSpace;
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(bounds), boundsMaxPoint2(bounds),
                                        boundsMinPoint1(otherRect), boundsMinPoint2(otherRect)));
                }
            }

            // Adds the marker for the own min-side gap of bounds, using the first neighbour whose
            // gap is within one threshold of minSpace.
            if (minSpace != null)
            {
                IntegerPreciseRect minSpaceRect = minSpaceRectList.FirstOrDefault(m => IntegerPreciseMath.Abs(boundsMin(bounds) - boundsMax(m) - minSpace!.Value) < preciseThreshold);
                // A default IntegerPreciseRect is what FirstOrDefault returns when nothing
                // matched, so no marker is added then.
                if (minSpaceRect != new IntegerPreciseRect())
                {
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(minSpaceRect), boundsMaxPoint2(minSpaceRect),
                                            boundsMinPoint1(bounds), boundsMinPoint2(bounds)));
                }
            }
            // Same marker step for the gap on the max side.
            if (maxSpace != null)
            {
                IntegerPreciseRect maxSpaceRect = maxSpaceRectList.FirstOrDefault(m => IntegerPreciseMath.Abs(boundsMin(m) - boundsMax(bounds) - maxSpace!.Value) < preciseThreshold);
                if (maxSpaceRect != new IntegerPreciseRect())
                {
                    singleDataList.Add(new AlignmentSpacing(orientation, boundsMaxPoint1(bounds), boundsMaxPoint2(bounds),
                                            boundsMinPoint1(maxSpaceRect), boundsMinPoint2(maxSpaceRect)));
                }
            }

            // A chosen gap within one threshold of zero means the rectangle touches a neighbour,
            // so the whole axis result is dropped.
            if ((minSpace != null && IntegerPreciseMath.Abs(minSpace.Value) < preciseThreshold) || (maxSpace != null && IntegerPreciseMath.Abs(maxSpace.Value) < preciseThreshold))
            {
                singleOffset = null;
                singleDataList.Clear();
            }
        }

        /// <summary>
        /// Orders two candidates by how close each comes to bounds on the main axis. It returns 0
        /// when their distances differ by no more than two thresholds.
        /// </summary>
        private int RectSpaceComparison(IntegerPreciseRect bounds, IntegerPreciseRect rect1, IntegerPreciseRect rect2,
            Func<IntegerPreciseRect, IntegerPreciseDouble> boundsMin, Func<IntegerPreciseRect, IntegerPreciseDouble> boundsMax)
        {
            IntegerPreciseDouble preciseThreshold = PreciseFactory.Convert(AlignThreshold);
            // The distance is the smaller of the two edge-to-edge gaps. A rect spanning 0 to 10
            // with bounds at 30 to 40 gives min(|0 - 40|, |10 - 30|) = 20.
            IntegerPreciseDouble rect1MinSpace = IntegerPreciseMath.Min(IntegerPreciseMath.Abs(boundsMin(rect1) - boundsMax(bounds)), IntegerPreciseMath.Abs(boundsMax(rect1) - boundsMin(bounds)));
            IntegerPreciseDouble rect2MinSpace = IntegerPreciseMath.Min(IntegerPreciseMath.Abs(boundsMin(rect2) - boundsMax(bounds)), IntegerPreciseMath.Abs(boundsMax(rect2) - boundsMin(bounds)));

            // 需要提升一个元素的差值，双倍threshold是必要的原子量，防止出现抖动
            if (rect1MinSpace < rect2MinSpace - preciseThreshold - preciseThreshold)
            {
                return -1;
            }
            if (rect1MinSpace > rect2MinSpace + preciseThreshold + preciseThreshold)
            {
                return 1;
            }
            return 0;
        }
        #endregion
    }
}
