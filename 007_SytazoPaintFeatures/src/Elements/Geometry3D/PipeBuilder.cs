/*
 * Builds a hollow cylinder mesh. The constructor first samples four rings of points: the inner and
 * outer radius, each at the top and at the bottom height. It shifts them by Center when Center is
 * not the origin, then joins them into Positions in the order inner top, outer top, inner bottom,
 * outer bottom. CalculateIndices reads that fixed layout back through Positions.Count / 4 and
 * stitches the top and bottom annuli and the inner and outer walls into four triangle lists. The
 * outline, edge, line and plane overrides all return empty results, so only Positions and Indices
 * describe the pipe.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public class PipeBuilder : GeometryBuilder
    {
        /// <summary>
        /// Default pipe: outer radius DefaultRadius, inner radius DefaultRadius * MathHelper.Half /
        /// 4, height DefaultHeight / 4.
        /// </summary>
        public PipeBuilder(Visual3D owner) : this(owner, DefaultRadius * MathHelper.Half / 4d, DefaultRadius, DefaultHeight / 4d)
        {

        }

        /// <summary>
        /// 构建一个圆管
        /// </summary>
        /// <param name="innerRadius">内径</param>
        /// <param name="outterRadius">外径</param>
        /// <param name="height">高</param>
        public PipeBuilder(Visual3D owner, double innerRadius, double outterRadius, double height) : base(owner)
        {
            // Positions must be filled first, because CalculateIndices derives the ring size from
            // Positions.Count.
            CalculatePositions(innerRadius, outterRadius, height);
            CalculateIndices();
        }

        #region Base class GeometryBuilder methods

        /// <inheritdoc />
        public override Geometry UpdateBoundsGeometry()
        {
            // Returns a new empty path, so the pipe adds no screen-space outline.
            return new PathGeometry();
        }

        /// <inheritdoc />
        public override Model3DGroup ToEdges(double thickness)
        {
            return new Model3DGroup();
        }

        /// <inheritdoc />
        public override IList<Line3DProjection> ToLines()
        {
            return new List<Line3DProjection>();
        }

        public override IList<Plane3DProjection> ToPlanes()
        {
            return new List<Plane3DProjection>();
        }

        #endregion

        /// <summary>
        /// Each ring list holds Smoothness + 1 points from GetPointAtCircle; these lists are used
        /// only while CalculatePositions assembles Positions.
        /// </summary>
        private IList<Point3D> InnerTopPoints { get; set; }

        private IList<Point3D> OutterTopPoints { get; set; }

        private IList<Point3D> InnerBottomPoints { get; set; }

        private List<Point3D> OutterBottomPoints { get; set; }

        private void CalculatePositions(double innerRadius, double outterRadius, double height)
        {
            // Before the Center shift the pipe is centred on y = 0, with the top at +height * Half
            // and the bottom at its negative.
            var topY = height * MathHelper.Half;
            var bottomY = -height * MathHelper.Half;

            InnerTopPoints = new List<Point3D>();
            InnerBottomPoints = new List<Point3D>();
            OutterTopPoints = new List<Point3D>();
            OutterBottomPoints = new List<Point3D>();

            // The loop runs from 0 to Smoothness inclusive, so every ring gets Smoothness + 1
            // points and all four rings have equal length, which CalculateIndices relies on.
            for (int i = 0; i <= Smoothness; i++)
            {
                InnerTopPoints.Add(GetPointAtCircle(innerRadius, i, topY));
                InnerBottomPoints.Add(GetPointAtCircle(innerRadius, i, bottomY));
                OutterTopPoints.Add(GetPointAtCircle(outterRadius, i, topY));
                OutterBottomPoints.Add(GetPointAtCircle(outterRadius, i, bottomY));
            }

            // Skipped when Center is the default point (the origin), where the shift would change
            // nothing.
            if(Center != default)
            {
                for (var i = 0; i < InnerTopPoints.Count; i++)
                {
                    // Point3D is a struct, so Offset changes only the local copy; writing it back
                    // into the list is what actually moves the point.
                    var point = InnerTopPoints[i];
                    point.Offset(Center.X, Center.Y, Center.Z);
                    InnerTopPoints[i] = point;
                }
                for (var i = 0; i < InnerBottomPoints.Count; i++)
                {
                    var point = InnerBottomPoints[i];
                    point.Offset(Center.X, Center.Y, Center.Z);
                    InnerBottomPoints[i] = point;
                }
                for (var i = 0; i < OutterTopPoints.Count; i++)
                {
                    var point = OutterTopPoints[i];
                    point.Offset(Center.X, Center.Y, Center.Z);
                    OutterTopPoints[i] = point;
                }
                for (var i = 0; i < OutterBottomPoints.Count; i++)
                {
                    var point = OutterBottomPoints[i];
                    point.Offset(Center.X, Center.Y, Center.Z);
                    OutterBottomPoints[i] = point;
                }
            }

            // The ring order here fixes the index blocks: inner top starts at 0, outer top at
            // offset, inner bottom at 2 * offset, outer bottom at 3 * offset.
            Positions = new List<Point3D>();
            foreach (var point in InnerTopPoints)
            {
                Positions.Add(point);
            }
            foreach (var point in OutterTopPoints)
            {
                Positions.Add(point);
            }
            foreach (var point in InnerBottomPoints)
            {
                Positions.Add(point);
            }
            foreach (var point in OutterBottomPoints)
            {
                Positions.Add(point);
            }
        }

        private void CalculateIndices()
        {
            // offset is the ring size, Smoothness + 1; for example Smoothness 3 gives 16 positions
            // and offset 4.
            var offset = Positions.Count / 4;
            //顶部三角面
            var topIndics = new List<int>();
            for (int i = 0; i < offset - 1; i++)
            {
                // Each step covers the quad between points i and i + 1 of the inner and outer top
                // rings with two triangles; with offset 4 and i = 0 they are (0, 4, 5) and (0, 5,
                // 1).
                topIndics.Add(i);
                topIndics.Add(offset + i);
                topIndics.Add(offset + i + 1);
                topIndics.Add(i);
                topIndics.Add(offset + i + 1);
                topIndics.Add(i + 1);
            }
            //底部三角面
            var bottomIndics = new List<int>();
            // Walking the bottom rings downward from offset - 1 to 1 and pairing i with i - 1
            // traverses each quad in the opposite direction to the top, so the bottom faces point
            // the other way; with offset 4 and i = 3 the triangles are (11, 15, 10) and (10, 15,
            // 14).
            for (int i = offset - 1; i > 0; i--)
            {
                bottomIndics.Add(2 * offset + i);
                bottomIndics.Add(3 * offset + i);
                bottomIndics.Add(2 * offset + i - 1);
                bottomIndics.Add(2 * offset + i - 1);
                bottomIndics.Add(3 * offset + i);
                bottomIndics.Add(3 * offset + i - 1);
            }
            //内壁三角面
            var innerIndics = new List<int>();
            // The inner wall is seen from the hollow, so it winds opposite to the outer wall.
            for (int i = 0; i < offset - 1; i++)
            {
                innerIndics.Add(i);
                innerIndics.Add(2 * offset + i + 1);
                innerIndics.Add(2 * offset + i);
                innerIndics.Add(i);
                innerIndics.Add(i + 1);
                innerIndics.Add(2 * offset + i + 1);
            }
            var outterIndics = new List<int>();
            //外壁三角面
            for (int i = 0; i < offset - 1; i++)
            {
                // Outer wall quads join outer top point offset + i with outer bottom point 3 *
                // offset + i and their next neighbours.
                outterIndics.Add(offset + i);
                outterIndics.Add(3 * offset + i);
                outterIndics.Add(3 * offset + i + 1);
                outterIndics.Add(offset + i);
                outterIndics.Add(3 * offset + i + 1);
                outterIndics.Add(offset + i + 1);
            }
            // Four separate lists, in the order top, bottom, inner wall, outer wall.
            Indices = new List<List<int>>() { topIndics, bottomIndics, innerIndics, outterIndics };
        }
    }
}
