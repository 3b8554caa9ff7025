/*
 * Builds a right prism whose bottom and top faces are regular polygons with sideCount vertices.
 * The constructor computes both rings around Center and stores them in Positions bottom-first, so
 * top vertex i sits at index i + sideCount. Each face is then described as a vertex-index polygon:
 * bottom, top, then one quad per side. PolygonIndices joins these faces for triangulation into
 * Indices, the projected outline, the edge models and the projected planes. ToLines works from the
 * side count directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PrismBuilder : GeometryBuilder
    {
        private readonly int _sideCount;

        /// <summary>
        /// The default prism has three sides.
        /// </summary>
        public PrismBuilder(Visual3D owner) : this(owner, 3, DefaultRadius, DefaultHeight)
        {
        }

        public PrismBuilder(Visual3D owner, int sideCount, double radius, double height) : base(owner)
        {
            _sideCount = sideCount;

            (BottomPositions, TopPositions) = CalculatePositions(sideCount, radius, height, Center);
            (BottomIndices, TopIndices, SideIndicesList) = CalculateIndices(sideCount);
            var bottomPositions = BottomPositions;
            var topPositions = TopPositions;
            // Bottom ring first, then top ring; the index polygons from CalculateIndices assume
            // this layout.
            var list = new List<Point3D>(bottomPositions.Count + topPositions.Count);
            list.AddRange(bottomPositions);
            list.AddRange(topPositions);
            Positions = list;

            var indices = new List<List<int>>();
            // Each face polygon is converted to triangle indices by SurfaceModel3DBuilder, giving
            // one index list per face in PolygonIndices order.
            indices.AddRange(PolygonIndices.Select(SurfaceModel3DBuilder.PolygonVertexIndicesToTriangleIndices));
            Indices = indices;
        }

        public IReadOnlyList<Point3D> BottomPositions { get; }

        public IReadOnlyList<Point3D> TopPositions { get; }

        public IReadOnlyList<int> BottomIndices { get; }

        public IReadOnlyList<int> TopIndices { get; }

        public IReadOnlyList<IReadOnlyList<int>> SideIndicesList { get; }

        public IEnumerable<IReadOnlyList<int>> PolygonIndices
        {
            get
            {
                var bottomIndices = BottomIndices;
                var topIndices = TopIndices;
                var sideIndicesList = SideIndicesList;
                // ToArray builds a new array on each get, holding the bottom face, the top face
                // and then the sideCount side quads.
                return new[] { bottomIndices, topIndices }.Concat(sideIndicesList).ToArray();
            }
        }

        public override Geometry UpdateBoundsGeometry()
        {
            var pathGeometry = new PathGeometry();
            // The 3D-to-2D transform maps positions into the Viewport's 2D space; if it is null or
            // there are no positions, the returned path stays empty.
            var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport);
            if (generalTransform3DTo2D != null && Positions.Count > 0)
            {
                var points = Positions.Select(x => generalTransform3DTo2D.Transform(x)).ToArray();
                foreach (var polygon in PolygonIndices)
                {
                    // Each face becomes a closed figure that starts at its first vertex and runs a
                    // stroked polyline through the rest, so together they cover the whole
                    // projected prism.
                    pathGeometry.AddGeometry(new PathGeometry(new[] { new PathFigure(points[polygon[0]],
                        new[] { new PolyLineSegment(polygon.Skip(1).Select(x => points[x]),
                            true) }, true) }));
                }
            }
            return pathGeometry;
        }
        public override Model3DGroup ToEdges(double thickness)
        {
            var result = new Model3DGroup();
            // i numbers the faces from 1 in PolygonIndices order and is passed to CreateLine with
            // every edge of that face.
            var i = 0;
            foreach (var polygon in PolygonIndices)
            {
                i++;
                for (var j = 0; j < polygon.Count; j++)
                {
                    // The modulo closes the polygon by joining its last vertex back to the first;
                    // edges shared by two faces are produced once for each face.
                    var line = CreateLine(polygon[j], polygon[(j + 1) % polygon.Count], thickness, i);
                    result.Children.Add(new Model3DGroup
                    {
                        Children = new Model3DCollection
                        {
                            line
                        }
                    });
                }
            }
            return result;
        }

        public override IList<Line3DProjection> ToLines()
        {
            var list = new List<Line3DProjection>();
            var sideNumber = 0;
            // Each side i adds its vertical edge (i to i + sideCount), its bottom edge and its top
            // edge, so every prism edge appears once: 3 * sideCount lines tagged with side numbers
            // 1 to sideCount.
            for (var i = 0; i < _sideCount; i++)
            {
                sideNumber++;
                list.Add(CreateLine3DProjection(i, i + _sideCount, sideNumber));
                list.Add(CreateLine3DProjection(i, (i + 1) % _sideCount, sideNumber));
                list.Add(CreateLine3DProjection(i + _sideCount, (i + 1) % _sideCount + _sideCount, sideNumber));
            }
            return list;
        }

        public override IList<Plane3DProjection> ToPlanes()
        {
            var list = new List<Plane3DProjection>();
            foreach (var polygon in PolygonIndices)
            {
                var positions = polygon.Select(x => Positions[x]).ToList();
                // Faces with fewer than three vertices are skipped because the normal needs two
                // edges from the first vertex.
                if (positions.Count >= 3)
                {
                    var point3D = MathHelper.Center(positions);
                    var point2D = TransformToScreen(point3D);
                    var edge1 = positions[1] - positions[0];
                    var edge2 = positions[2] - positions[0];
                    // The cross product of the first two edges gives an unnormalised face normal
                    // whose length grows with the face; its screen direction is measured by
                    // projecting Center and Center + v.
                    var v = Vector3D.CrossProduct(edge1, edge2);
                    var normalEnds2D = TransformToScreen(Center + v) - TransformToScreen(Center);
                    // points2D is a deferred LINQ query, so TransformToScreen runs each time the
                    // projection enumerates it.
                    var points2D = positions.Select(TransformToScreen);
                    var item = new Plane3DProjection(v, normalEnds2D, point3D, point2D, points2D);
                    list.Add(item);
                }
            }
            return list;
        }

        private static (IReadOnlyList<Point3D>, IReadOnlyList<Point3D>) CalculatePositions(int sideCount, double radius,
            double height, Point3D center)
        {
            var bottomPositions = new Point3D[sideCount];
            var topPositions = new Point3D[sideCount];
            // Vertices are spaced evenly around the y axis at x = radius * cos a, z = -radius *
            // sin a. With sideCount 4 and radius 1, vertex 1 (a = π/2) sits at x 0, z -1. Before
            // the Center shift the bottom ring is at -height / 2 and the top ring at +height / 2.
            var angleStep = 2 * Math.PI / sideCount;
            var centerOffset = (Vector3D) center;
            for (var i = 0; i < sideCount; i++)
            {
                var a = angleStep * i;
                var sin = Math.Sin(a);
                var cos = Math.Cos(a);
                bottomPositions[i] = new Point3D(radius * cos, height * -0.5, -radius * sin) + centerOffset;
                topPositions[i] = new Point3D(radius * cos, height * 0.5, -radius * sin) + centerOffset;
            }
            return (bottomPositions, topPositions);
        }

        private static (IReadOnlyList<int>, IReadOnlyList<int>, IReadOnlyList<IReadOnlyList<int>>) CalculateIndices(
            int sideCount)
        {
            var list = new List<int>();
            // The bottom ring is fed through ReverseAsEnumerable, while the top ring keeps the
            // ascending order sideCount to 2 * sideCount - 1.
            list.AddRange(Enumerable.Range(0, sideCount).ReverseAsEnumerable());
            var bottomIndices = list.AsReadOnly();
            var topList = new List<int>();
            topList.AddRange(Enumerable.Range(sideCount, sideCount));
            var topIndices = topList.AsReadOnly();
            var sideList = new List<IReadOnlyList<int>>();
            // Side quad i runs bottom i, bottom i + 1, top i + 1, top i, with the modulo wrapping
            // the last side back to vertex 0; with sideCount 3, side 2 is [2, 0, 3, 5].
            sideList.AddRange(Enumerable.Range(0, sideCount).Select(i => (IReadOnlyList<int>) new[]
            {
                i,
                (i + 1) % sideCount,
                (i + 1) % sideCount + sideCount,
                i + sideCount
            }));
            var sideIndicesList = sideList.AsReadOnly();

            return (bottomIndices, topIndices, sideIndicesList);
        }
    }
}
