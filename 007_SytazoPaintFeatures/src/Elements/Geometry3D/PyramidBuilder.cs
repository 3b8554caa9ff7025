/*
 * Builds a right pyramid over a regular polygon base with sideCount vertices and a single apex
 * above the base centre. Positions holds the base ring followed by the apex, so the apex index
 * equals sideCount. The faces are the base polygon and one triangle per side, joined in
 * PolygonIndices. Triangulation, the projected outline, the edge models and the projected planes
 * all walk PolygonIndices, while ToLines builds the edges straight from the side count.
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
    public class PyramidBuilder : GeometryBuilder
    {
        private readonly int _sideCount;

        /// <summary>
        /// The default pyramid has a triangular base.
        /// </summary>
        public PyramidBuilder(Visual3D owner) : this(owner, 3, DefaultRadius, DefaultHeight)
        {
        }

        public PyramidBuilder(Visual3D owner, int sideCount, double radius, double height) : base(owner)
        {
            _sideCount = sideCount;

            (BottomPositions, TopPosition) = CalculatePositions(sideCount, radius, height, Center);
            (BottomIndices, SideIndicesList) = CalculateIndices(sideCount);
            var bottomPositions = BottomPositions;
            // Base ring first and the apex last, at index sideCount, which the side triangles and
            // ToLines refer to.
            var positions = new List<Point3D>(1 + bottomPositions.Count);
            positions.AddRange(bottomPositions);
            positions.Add(TopPosition);
            Positions = positions;

            var list = new List<List<int>>();
            // Triangulated per face, so Indices holds one list for the base and one per side.
            list.AddRange(PolygonIndices.Select(SurfaceModel3DBuilder.PolygonVertexIndicesToTriangleIndices));
            Indices = list;
        }

        public IReadOnlyList<Point3D> BottomPositions { get; }

        public Point3D TopPosition { get; }

        public IReadOnlyList<int> BottomIndices { get; }

        public IReadOnlyList<IReadOnlyList<int>> SideIndicesList { get; }

        public IEnumerable<IReadOnlyList<int>> PolygonIndices
        {
            get
            {
                var bottomIndices = BottomIndices;
                var sideIndicesList = SideIndicesList;
                // Only the base and the side triangles, with no top face; a new array is built on
                // each get.
                return new[] { bottomIndices }.Concat(sideIndicesList).ToArray();
            }
        }
        public override Geometry UpdateBoundsGeometry()
        {
            var pathGeometry = new PathGeometry();
            var generalTransform3DTo2D = Owner.TransformToAncestor(Viewport);
            // A null transform or an empty Positions leaves the outline empty; otherwise each face
            // becomes a closed projected polygon.
            if (generalTransform3DTo2D != null && Positions.Count > 0)
            {
                var points = Positions.Select(x => generalTransform3DTo2D.Transform(x)).ToArray();
                foreach (var polygon in PolygonIndices)
                {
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
            var i = 0;
            foreach (var polygon in PolygonIndices)
            {
                i++;
                for (var j = 0; j < polygon.Count; j++)
                {
                    // Faces are numbered from 1 in PolygonIndices order; the modulo joins each
                    // face's last vertex to its first, so edges shared by two faces are emitted
                    // twice.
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
            // Each side adds the lateral edge from base vertex i to the apex and the base edge to
            // the next vertex, giving 2 * sideCount lines in all.
            for (var i = 0; i < _sideCount; i++)
            {
                sideNumber++;
                list.Add(CreateLine3DProjection(i, _sideCount, sideNumber));
                list.Add(CreateLine3DProjection(i, (i + 1) % _sideCount, sideNumber));
            }
            return list;
        }

        public override IList<Plane3DProjection> ToPlanes()
        {
            var list = new List<Plane3DProjection>();
            foreach (var polygon in PolygonIndices)
            {
                var positions = polygon.Select(x => Positions[x]).ToList();
                if (positions.Count >= 3)
                {
                    var point3D = MathHelper.Center(positions);
                    var point2D = TransformToScreen(point3D);
                    // For a side triangle [i, i + 1, apex] the two edges run along the base and up
                    // to the apex.
                    var edge1 = positions[1] - positions[0];
                    var edge2 = positions[2] - positions[0];
                    var v = Vector3D.CrossProduct(edge1, edge2);
                    // The projected normal is measured from the shape's Center, not from the face
                    // centre point3D.
                    var normalEnds2D = TransformToScreen(Center + v) - TransformToScreen(Center);
                    var points2D = positions.Select(TransformToScreen);
                    var item = new Plane3DProjection(v, normalEnds2D, point3D, point2D, points2D);
                    list.Add(item);
                }
            }
            return list;
        }

        private static (IReadOnlyList<Point3D>, Point3D) CalculatePositions(int sideCount, double radius, double height,
            Point3D center)
        {
            var bottomPositions = new Point3D[sideCount];
            // The base lies at -height / 2 and the apex at +height / 2 on the y axis, both shifted
            // by Center; with sideCount 3 the base vertices are 120 degrees apart.
            var angleStep = 2 * Math.PI / sideCount;
            var centerOffset = (Vector3D) center;
            for (var i = 0; i < sideCount; i++)
            {
                var a = angleStep * i;
                var sin = Math.Sin(a);
                var cos = Math.Cos(a);
                bottomPositions[i] = new Point3D(radius * cos, height * -0.5, -radius * sin) + centerOffset;
            }
            return (bottomPositions, new Point3D(0.0, height * 0.5, 0.0) + centerOffset);
        }

        private static (IReadOnlyList<int>, IReadOnlyList<IReadOnlyList<int>>) CalculateIndices(int sideCount)
        {
            var list = new List<int>();
            // The base ring is fed through ReverseAsEnumerable, whereas the side triangles list
            // their base vertices in ascending order.
            list.AddRange(Enumerable.Range(0, sideCount).ReverseAsEnumerable());
            var bottomIndices = list.AsReadOnly();
            var sideList = new List<IReadOnlyList<int>>();
            // Side triangle i is base i, base i + 1 wrapping to 0, then the apex; with sideCount 3
            // they are [0, 1, 3], [1, 2, 3] and [2, 0, 3].
            sideList.AddRange(Enumerable.Range(0, sideCount).Select(i => (IReadOnlyList<int>) new[]
            {
                i,
                (i + 1) % sideCount,
                sideCount
            }));
            var sideIndicesList = sideList.AsReadOnly();
            return (bottomIndices, sideIndicesList);
        }
    }
}
