/*
 * Finds a snap offset that brings the centre of a moving 3D face onto the centre of a stationary
 * face with a parallel normal. PrepairCore must run first: CollectPlaneInfo projects each
 * element's planes to 2D and groups them by normal direction into the two tables. Align places
 * each moving plane at the candidate bounds location. GetAlign picks, among the parallel static
 * groups, the centre closest to it within Threshold. The closest match overall gives the offset.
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
    public class Element3DPlaneAligner : AlignerBase
    {
        /// <summary>
        /// Stationary planes grouped by the normal of the first plane put in each group; no list is
        /// ever empty.
        /// </summary>
        private readonly Dictionary<PlaneDirection, List<Plane>> _static;
        /// <summary>
        /// Moving planes, whose centre and vertex offsets are taken from their set's outline
        /// top-left.
        /// </summary>
        private readonly Dictionary<PlaneDirection, List<Plane>> _moving;
        /// <summary>
        /// Centre distances must be strictly below this, in 2D point units, to count as a match.
        /// </summary>
        private double Threshold => 10;

        public Element3DPlaneAligner()
        {
            _static = new Dictionary<PlaneDirection, List<Plane>>();
            _moving = new Dictionary<PlaneDirection, List<Plane>>();
        }
        /// <summary>
        /// Both tables are cleared and refilled, so each call replaces the sets used by Align.
        /// </summary>
        protected override void PrepairCore(Slide slide, ICollection<Element> staticElements,
            ICollection<Element> operatingElements)
        {
            CollectPlaneInfo(staticElements, _static);
            CollectPlaneInfo(operatingElements, _moving);
            base.PrepairCore(slide, staticElements, operatingElements);
        }
        /// <summary>
        /// The match with the smallest centre distance sets the offset, while the face data of
        /// every match is returned. Ties keep the plane found first.
        /// </summary>
        public override AlignResult Align(Rect bounds)
        {
            var mPlaneToSPlane = new List<(double, PlaneAlignDatum)>();
            foreach (var mKey in _moving.Keys)
            {
                foreach (var mPlane in _moving[mKey])
                {
                    var align = GetAlign(bounds.Location, mKey, mPlane);
                    if (align != null)
                    {
                        mPlaneToSPlane.Add(align.Value);
                    }
                }
            }

            if (mPlaneToSPlane.Any())
            {
                var offset = mPlaneToSPlane.OrderBy(x => x.Item1)
                    .First()
                    .Item2
                    .CalculateAlignOffset();
                var sDatum = mPlaneToSPlane.Select(x => x.Item2.StaticPlane);
                var mDatum = mPlaneToSPlane.Select(x => x.Item2.MovingPlane);
                return new AlignResult(new SingleAlignResult(offset.X, sDatum), new SingleAlignResult(offset.Y, mDatum));
            }

            return new AlignResult(new SingleAlignResult(), new SingleAlignResult());
        }
        /// <summary>
        /// Returns the closest parallel static plane for one moving plane, or null when none is
        /// nearer than Threshold.
        /// </summary>
        private (double, PlaneAlignDatum)? GetAlign(Point location, PlaneDirection mkey, Plane mPlane)
        {
            var result = new Dictionary<double, PlaneAlignDatum>();
            foreach (var skey in _static.Keys.Where(x => PlaneDirection.IsParallel(x, mkey)))
            {
                var temp = new Dictionary<double, PlaneAlignDatum>();
                foreach (var sPlane in _static[skey])
                {
                    // The moving centre is re-placed at the candidate location: offset (10,10)
                    // with location (200,80) gives (210,90).
                    var mStart = location + mPlane.CenterOffset;
                    var length = (mStart - sPlane.Center).Length;
                    // A static plane at the same distance as one already seen is skipped, and its
                    // vertex list is never built.
                    if (!temp.ContainsKey(length))
                    {
                        var vertices = new List<Point>();
                        foreach (var offset in mPlane.VerticesOffset)
                        {
                            vertices.Add(location + offset);
                        }
                        var sPlaneData = new PlaneAlignmentData(sPlane.Center, sPlane.Vertices);
                        var mPlaneData = new PlaneAlignmentData(mStart, vertices);
                        temp.Add(length, new PlaneAlignDatum(sPlaneData, mPlaneData));
                    }
                }

                // temp is non-empty because every group list holds at least one plane, so First
                // does not throw.
                var key = temp.Keys.OrderBy(x => x).ToArray().First();
                if (key < Threshold)
                {
                    if (!result.ContainsKey(key))
                    {
                        result.Add(key, temp[key]);
                    }
                }
            }

            // Entries in result were only added under Threshold; the check below repeats that test
            // for the entry that First returns.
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
        /// Fills the table with each face's 2D centre, vertices and offsets, plus a 3D normal for
        /// the parallel test.
        /// </summary>
        private void CollectPlaneInfo(ICollection<Element> elements,
            Dictionary<PlaneDirection, List<Plane>> dictionary)
        {
            dictionary.Clear();
            // The outline bounds of the whole set supply the reference point for every stored
            // offset.
            var bounds = elements.GetOutlineExternalBounds();
            foreach (var item in elements.OfType<Geometry3DElement>().Where(x => !x.Geometry.IsExpanding))
            {
                foreach (var plane in item.Geometry.Planes)
                {
                    var viewport = item.Viewport3D;
                    var offset = viewport.GetVisualOffset();
                    // Transforming a Vector3D by a Matrix3D ignores translation, so only the
                    // linear part of the world transform changes the normal.
                    var matrix3D = Visual3DHelper.GetWorldTransform(item.Viewport3D.Content);
                    var normal3D = plane.Normal3D;
                    if (matrix3D != Matrix3D.Identity)
                    {
                        normal3D = matrix3D.Transform(normal3D);
                    }
                    // The 2D normal is projected as a point from the origin, then turned back into
                    // a vector relative to the projected origin.
                    var normal = new Point() + plane.Normal;
                    normal = viewport.TranslatePoint(normal + offset, item);
                    normal.Offset(item.Location.X, item.Location.Y);
                    // Projecting the zero point the same way gives the base that turns the
                    // projected normal tip back into a direction.
                    var origin = viewport.TranslatePoint(new Point() + offset, item);
                    origin.Offset(item.Location.X, item.Location.Y);
                    var normal2D = normal - origin;
                    // The centre and vertices go through the same path: visual offset, translation
                    // into the element, then the element's Location.
                    var center = viewport.TranslatePoint(plane.Center + offset, item);
                    center.Offset(item.Location.X, item.Location.Y);

                    var vertices = plane.Vertices.Select(x =>
                    {
                        var result = viewport.TranslatePoint(x + offset, item);
                        result.Offset(item.Location.X, item.Location.Y);
                        return result;
                    }).ToList();
                    var vertiecesOffset = new List<Vector>();
                    foreach (var vertex in vertices)
                    {
                        // Vertex offsets are kept so that GetAlign can rebuild the moving face's
                        // outline at any candidate location.
                        vertiecesOffset.Add(vertex - bounds.Location);
                    }

                    var planeDirection = new PlaneDirection(normal3D, normal2D);
                    var newPlane = new Plane(center, center - bounds.Location, vertices, vertiecesOffset);
                    var find = false;
                    // A plane joins the first group whose key normal is parallel to its own, and
                    // otherwise starts a new group.
                    foreach (var direction in dictionary.Keys)
                    {
                        if (PlaneDirection.IsParallel(direction, planeDirection))
                        {
                            dictionary[direction].Add(newPlane);
                            find = true;
                            break;
                        }
                    }

                    if (!find)
                    {
                        dictionary.Add(planeDirection, new List<Plane> { newPlane });
                    }
                }
            }
        }
    }
    /// <summary>
    /// Holds projected face geometry; CenterOffset and VerticesOffset are measured from the
    /// top-left of its set's outline bounds.
    /// </summary>
    internal struct Plane
    {
        public Point Center { get; }
        public IEnumerable<Point> Vertices { get; }
        public Vector CenterOffset { get; }
        public IEnumerable<Vector> VerticesOffset { get; }
        public Plane(Point center,Vector centerOffset, IEnumerable<Point> vertices,IEnumerable<Vector> verticesOffset)
        {
            Center = center;
            CenterOffset = centerOffset;
            Vertices = vertices;
            VerticesOffset = verticesOffset;
        }
    }
    internal class PlaneDirection
    {
        public Vector3D Normal3D { get; }
        public Vector Normal { get; }
        public PlaneDirection(Vector3D normal3D, Vector normal)
        {
            Normal3D = normal3D;
            Normal = normal;
        }
        /// <summary>
        /// Angles are in degrees; 0 or 180 within 1e-5 counts, so opposite normals group together.
        /// A match in 3D or in 2D is enough.
        /// </summary>
        public static bool IsParallel(PlaneDirection x, PlaneDirection y)
        {
            var angle3D = Vector3D.AngleBetween(x.Normal3D, y.Normal3D);
            var angle = Vector.AngleBetween(x.Normal, y.Normal);
            var r1 = Nearly.Equals(angle3D, 0, 1e-05) || Nearly.Equals(angle3D, 180, 1e-05);
            var r2 = Nearly.Equals(angle, 0, 1e-05) || Nearly.Equals(angle, 180, 1e-05);
            return r1 || r2;
        }
    }
    internal class PlaneAlignDatum : Tuple<PlaneAlignmentData, PlaneAlignmentData>
    {
        public PlaneAlignmentData StaticPlane => Item1;
        public PlaneAlignmentData MovingPlane => Item2;

        public PlaneAlignDatum(PlaneAlignmentData staticPlane, PlaneAlignmentData movingPlane) : base(staticPlane,
            movingPlane)
        {
        }

        /// <summary>
        /// Adding this vector to the moving face moves its centre exactly onto the static face's
        /// centre.
        /// </summary>
        public Vector CalculateAlignOffset()
        {
            return StaticPlane.Center - MovingPlane.Center;
        }
    }
}
