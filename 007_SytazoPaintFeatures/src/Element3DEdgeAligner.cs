/*
 * Finds a snap offset that lines up an edge of the moving 3D elements with a parallel edge of the
 * stationary ones. PrepairCore must run first: CollectEdgeInfo turns each element's lines into 2D
 * edges and groups them by direction into the two tables. Align then places each moving edge at
 * the candidate bounds location. GetAlign matches it against the parallel static groups using
 * CalculateMinEdgeAlign. The closest match within Threshold decides the offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Sytazo.Paint.Features.Elements.Geometry3D;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Mathematics;
namespace Sytazo.Paint.Features
{
    public class Element3DEdgeAligner : AlignerBase
    {
        /// <summary>
        /// Edges of the stationary elements, keyed by the direction of the first edge put in each
        /// group, so every list holds at least one edge.
        /// </summary>
        private readonly Dictionary<EdgeDirection, List<Edge>> _static;
        /// <summary>
        /// Edges of the operating elements, stored with offsets from their outline's top-left so
        /// they can be re-placed at any candidate location.
        /// </summary>
        private readonly Dictionary<EdgeDirection, List<Edge>> _moving;
        /// <summary>
        /// Distance in the same 2D units as the edge points; only matches strictly below it count.
        /// </summary>
        private const double Threshold = 10;
        public Element3DEdgeAligner()
        {
            _static = new Dictionary<EdgeDirection, List<Edge>>();
            _moving = new Dictionary<EdgeDirection, List<Edge>>();
        }
        /// <summary>
        /// Both tables are cleared and refilled here, so Align only ever sees the sets from the
        /// latest call.
        /// </summary>
        protected override void PrepairCore(Slide slide, ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            CollectEdgeInfo(staticElements, _static);
            CollectEdgeInfo(operatingElements, _moving);
            base.PrepairCore(slide, staticElements, operatingElements);
        }
        /// <summary>
        /// Each moving edge contributes at most one match. The match with the smallest distance
        /// alone sets the offset, while the edge data of every match is passed on in the result.
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            var mEdgeToSEdge = new List<(double, EdgeAlignDatum)>();
            foreach (var mKey in _moving.Keys)
            {
                foreach (var mEdge in _moving[mKey])
                {
                    var align = GetAlign(bounds.Location, mKey, mEdge);
                    if (align != null)
                    {
                        mEdgeToSEdge.Add(align.Value);
                    }
                }
            }

            if (mEdgeToSEdge.Any())
            {
                // OrderBy is stable, so when two matches share the smallest distance, the one
                // found first wins.
                var offset = mEdgeToSEdge.OrderBy(x => x.Item1)
                    .First()
                    .Item2
                    .CalculateAlignOffset();
                var sDatum = mEdgeToSEdge.Select(x => x.Item2.StaticEdge);
                var mDatum = mEdgeToSEdge.Select(x => x.Item2.MovingEdge);
                return new AlignResult(new SingleAlignResult(offset.X, sDatum), new SingleAlignResult(offset.Y, mDatum));
            }

            // With no match under Threshold, both results are built with their parameterless
            // constructors.
            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }
        /// <summary>
        /// Returns the match for one moving edge, or null when no parallel static group has an edge
        /// closer than Threshold.
        /// </summary>
        private (double, EdgeAlignDatum)? GetAlign(Point location, EdgeDirection mKey, Edge mEdge)
        {
            var result = new Dictionary<double, EdgeAlignDatum>();
            foreach (var sKey in _static.Keys.Where(x => EdgeDirection.IsParallel(x, mKey)))
            {
                var temp = new Dictionary<double, EdgeAlignDatum>();
                foreach (var sEdge in _static[sKey])
                {
                    // Worked example: origin (100,50) and start (110,60) were stored as offset
                    // (10,10). With bounds at (200,80), the moving start becomes (210,90).
                    var mStart = location + mEdge.StartOffset;
                    var mEnd = location + mEdge.EndOffset;
                    var datum = CalculateMinEdgeAlign(sEdge.Start, sEdge.End, mStart, mEnd);
                    // When two static edges give the same distance, only the first one is kept.
                    if (!temp.ContainsKey(datum.Item1))
                    {
                        temp.Add(datum.Item1, datum.Item2);
                    }
                }

                // First cannot fail, because CollectEdgeInfo never creates an empty list, so temp
                // has at least one entry.
                var key = temp.Keys.OrderBy(x => x).ToArray().First();
                if (key < Threshold)
                {
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, temp[key]);
                    }
                }
            }

            // Every entry in result already passed the Threshold test, so the check below repeats
            // that test for the entry that First returns.
            if (result.Any())
            {
                var min = result.First();
                if (min.Key < Threshold)
                {
                    return (min.Key, min.Value);
                }
            }

            return null;
        }
        /// <summary>
        /// Rebuilds the given table from the elements' lines, in slide-space 2D points plus a
        /// transformed 3D direction.
        /// </summary>
        private static void CollectEdgeInfo(ICollection<Element> elements,
            Dictionary<EdgeDirection, List<Edge>> dictionary)
        {
            dictionary.Clear();
            // The outline bounds of the whole set give the origin that the stored offsets are
            // measured from.
            var bounds = elements.GetOutlineExternalBounds();
            var origin = bounds.Location;
            // Geometries that report IsExpanding are left out and yield no edges.
            foreach (var item in elements.OfType<Geometry3DElement>().Where(x => !x.Geometry.IsExpanding))
            {
                foreach (var edge in item.Geometry.Lines)
                {
                    var start3d = edge.Start3D;
                    var end3d = edge.End3D;
                    // The world transform of the viewport content is applied to the 3D endpoints
                    // only when it differs from identity.
                    var matrix3D = Visual3DHelper.GetWorldTransform(item.Viewport3D.Content);
                    if (matrix3D != Matrix3D.Identity)
                    {
                        start3d = matrix3D.Transform(start3d);
                        end3d = matrix3D.Transform(end3d);
                    }

                    var viewport = item.Viewport3D;
                    var offset = viewport.GetVisualOffset();
                    // 2D endpoints are moved by the viewport's visual offset, translated into the
                    // element, and then shifted by the element's Location.
                    var start = viewport.TranslatePoint(edge.Start + offset, item);
                    var end = viewport.TranslatePoint(edge.End + offset, item);
                    start.Offset(item.Location.X, item.Location.Y);
                    end.Offset(item.Location.X, item.Location.Y);
                    var newEdge = new Edge(end3d - start3d, start, end, start - origin,
                        end - origin);
                    var edgeDirection = new EdgeDirection(newEdge.Direction3D, newEdge.Direction);
                    var find = false;
                    // A new edge joins the first group whose key it is parallel to, so it is
                    // compared with that key only and not with the group's other edges.
                    foreach (var direction in dictionary.Keys)
                    {
                        if (EdgeDirection.IsParallel(direction, edgeDirection))
                        {
                            dictionary[direction].Add(newEdge);
                            find = true;
                            break;
                        }
                    }

                    if (!find)
                    {
                        // No parallel group exists yet, so this edge's direction becomes a new
                        // key.
                        dictionary.Add(edgeDirection, new List<Edge> { newEdge });
                    }
                }
            }
        }
        /// <summary>
        /// Tries centre-to-centre and the four endpoint pairings, and returns the shortest distance
        /// with the anchors chosen on each side. For static (0,0)-(10,0) and moving (12,0)-(22,0),
        /// the centres are 12 apart. sStart-mStart is also 12 and, not being smaller, is rejected.
        /// sEnd-mStart is 2, so the result is End/Start with distance 2.
        /// </summary>
        private static (double, EdgeAlignDatum) CalculateMinEdgeAlign(Point sStart, Point sEnd, Point mStart, Point mEnd)
        {
            var min = (MathHelper.Center(sStart, sEnd) - MathHelper.Center(mStart, mEnd)).Length;
            var sResult = EdgeAlignType.Center;
            var mResult = EdgeAlignType.Center;
            var temp = (sStart - mStart).Length;
            // The comparison is strict, so ties keep the earlier candidate, and the centre pairing
            // is favoured.
            if (temp < min)
            {
                min = temp;
                sResult = EdgeAlignType.Start;
                mResult = EdgeAlignType.Start;
            }

            temp = (sStart - mEnd).Length;
            if (temp < min)
            {
                min = temp;
                sResult = EdgeAlignType.Start;
                mResult = EdgeAlignType.End;
            }

            temp = (sEnd - mStart).Length;
            if (temp < min)
            {
                min = temp;
                sResult = EdgeAlignType.End;
                mResult = EdgeAlignType.Start;
            }

            temp = (sEnd - mEnd).Length;
            if (temp < min)
            {
                min = temp;
                sResult = EdgeAlignType.End;
                mResult = EdgeAlignType.End;
            }

            var sData = new EdgeAlignmentData(sStart, sEnd, sResult);
            var mData = new EdgeAlignmentData(mStart, mEnd, mResult);

            return (min, new EdgeAlignDatum(sData, mData));
        }
    }
    /// <summary>
    /// Direction is always derived as End minus Start. The offsets are relative to the origin of
    /// the element set the edge was collected from.
    /// </summary>
    internal struct Edge
    {
        public Vector3D Direction3D { get; }
        public Vector Direction { get; }
        public Point Start { get; }
        public Point End { get; }
        public Vector StartOffset { get; }
        public Vector EndOffset { get; }
        public Edge(Vector3D direction, Point start, Point end, Vector startOffset, Vector endOffset)
        {
            Direction3D = direction;
            Direction = end - start;
            Start = start;
            End = end;
            StartOffset = startOffset;
            EndOffset = endOffset;
        }
    }
    internal struct EdgeDirection
    {
        public Vector3D Direction3D { get; }
        public Vector Direction { get; }
        public EdgeDirection(Vector3D direction3D, Vector direction)
        {
            Direction3D = direction3D;
            Direction = direction;
        }
        /// <summary>
        /// Both angles are in degrees, and counting both 0 and 180 treats opposite directions as
        /// parallel. Either the 3D or the 2D test alone is enough to group two edges.
        /// </summary>
        public static bool IsParallel(EdgeDirection x, EdgeDirection y)
        {
            var angle3d = Vector3D.AngleBetween(x.Direction3D, y.Direction3D);
            var angle = Vector.AngleBetween(x.Direction, y.Direction);
            var is3DParallel = Nearly.Equals(angle3d, 0, 1e-05) || Nearly.Equals(angle3d, 180, 1e-05);
            var is2DParallel = Nearly.Equals(angle, 0, 1e-05) || Nearly.Equals(angle, 180, 1e-05);
            return is3DParallel || is2DParallel;
        }
    }
    internal class EdgeAlignDatum : Tuple<EdgeAlignmentData, EdgeAlignmentData>
    {
        public EdgeAlignmentData StaticEdge => Item1;
        public EdgeAlignmentData MovingEdge => Item2;
        public EdgeAlignDatum(EdgeAlignmentData staticEdge, EdgeAlignmentData movingEdge) : base(staticEdge, movingEdge)
        {
        }
        /// <summary>
        /// Static align point minus moving align point, so adding the result to the moving edge
        /// puts its align point on the static one.
        /// </summary>
        public Vector CalculateAlignOffset()
        {
            return StaticEdge.GetAlignPoint() - MovingEdge.GetAlignPoint();

        }
    }
}
