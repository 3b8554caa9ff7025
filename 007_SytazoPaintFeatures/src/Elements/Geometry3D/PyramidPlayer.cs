/*
 * Builds the unfolding animation for a pyramid. The bottom face and its edges turn about one base
 * edge, and the side faces split into two groups that turn in opposite directions about the edges
 * running from base vertices to the apex. InitializeStoryboard reads the builder's BottomPositions
 * and TopPosition and the Surfaces and Edges model lists. It pairs models with Hinge objects in
 * HingedComponents and adds one animation per group to the shared Storyboard. The other overrides
 * supply the pivot center, rotation normal and up direction, derived from the builder's Positions
 * and passed through ApplyGeometryTransform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class PyramidPlayer : Geometry3DPlayer<PyramidVisual3D>
{
    public PyramidPlayer(PyramidVisual3D geometry) : base(geometry)
    {
    }
    public PyramidPlayer(PyramidVisual3D geometry, Duration duration) : base(geometry, duration)
    {
    }

    protected override void InitializeStoryboard(int type)
    {
        base.InitializeStoryboard(type);

        var pyramidBuilder = (PyramidBuilder)Geometry3D.GeometryBuilder;
        var count = Geometry3D.SideCount;
        var lines = Geometry3D.Edges.Children;
        var surfaces = Geometry3D.Surfaces.Children;

        // Surfaces hold the bottom at index 0 and the side faces after it; Edges hold the count
        // base edges first, then three lines per side face.
        var bottomSurface = surfaces[0];
        // The first count edges are the base outline; each moves with the bottom face on the same
        // bottom hinge.
        var bottomSurfaces = Enumerable.Range(0, count).Select(index => lines[index]).ToList();

        // 底面
        var bottomHinge = new Hinge(pyramidBuilder.BottomPositions[0],
            pyramidBuilder.BottomPositions[1] - pyramidBuilder.BottomPositions[0]);
        var normalSurfaces = surfaces.Skip(1).ToList();
        // Side face i owns lines i*3, i*3+1 and i*3+2 of normalLines, which the selections below
        // rely on.
        var normalLines = lines.Skip(count).ToArray();

        // Side 0 is in neither list, so neither side group moves it; for count 5 the left range is
        // Range(1, 2), that is 1 and 2, and the right list is 3 and 4; for count 4 left covers 1
        // and 2 and right only 3.
        var leftIndices = Enumerable.Range(1, count / 2).ReverseAsEnumerable().ToArray();
        // Left faces hinge through their own base vertex, while right faces hinge through the next
        // vertex, (index + 1) % count, so for count 5 face 4 uses vertex 0.
        var rightIndices = Enumerable.Range(count / 2 + 1, count - (count / 2 + 1)).ToArray();

        // 侧面，左侧：右->左
        // 侧面
        var leftSurfaces = leftIndices.Select(index => normalSurfaces[index]).ToList();
        // 三角形
        var leftTriangles = leftIndices.Select(index => normalLines[index * 3]).ToList();
        // 连接线
        var leftConnections = leftIndices.Select(index => normalLines[index * 3 + 1]).ToList();
        // 脐带线
        var leftCords = leftIndices.Select(index => normalLines[index * 3 + 2]).ToList();
        // 脐带铰链
        var leftHinges = leftIndices.Select(index => new Hinge(pyramidBuilder.BottomPositions[index],
            pyramidBuilder.TopPosition - pyramidBuilder.BottomPositions[index])).ToList();

        // 侧面，右侧
        // 侧面
        var rightSurfaces = rightIndices.Select(index => normalSurfaces[index]).ToList();
        // 三角形
        var rightTriangles = rightIndices.Select(index => normalLines[index * 3]).ToList();
        // 连接线
        var rightConnections = rightIndices.Select(index => normalLines[index * 3 + 1]).ToList();
        // 脐带线
        var rightCords = rightIndices.Select(index => normalLines[index * 3 + 2]).ToList();
        // 脐带铰链
        var rightHinges = rightIndices.Select(index => (index + 1) % count)
            .Select(index => new Hinge(pyramidBuilder.BottomPositions[index],
                pyramidBuilder.TopPosition - pyramidBuilder.BottomPositions[index])).ToList();

        var bottom = new List<HingedComponents>
        {
            new HingedComponents(new List<Model3D> { bottomSurface }, new List<Hinge> { bottomHinge })
        };
        bottom.AddRange(bottomSurfaces.Select(x =>
            new HingedComponents(new List<Model3D> { x }, new List<Hinge> { bottomHinge })));

        var left = new List<HingedComponents>
        {
            new HingedComponents(leftSurfaces, leftHinges),
            new HingedComponents(leftTriangles, leftHinges),
            new HingedComponents(leftConnections, leftHinges),
            new HingedComponents(leftCords, leftHinges)
        };

        var right = new List<HingedComponents>
        {
            new HingedComponents(rightSurfaces, rightHinges),
            new HingedComponents(rightTriangles, rightHinges),
            new HingedComponents(rightConnections, rightHinges),
            new HingedComponents(rightCords, rightHinges)
        };

        var radius = Geometry3D.Radius;
        var height = Geometry3D.Height;
        // If BottomPositions form a regular n-gon with circumradius Radius, r·cos(π/n) is its
        // apothem, and this equals 180° minus the base-to-side angle; for count 4, radius 1 and
        // height 1, atan(0.7071) = 35.26°, giving 125.26°.
        var bottomAngle = Math.Atan(radius * Math.Cos(Math.PI / count) / height) * 180.0 / Math.PI + 90;
        var v1 = pyramidBuilder.BottomPositions[0] - pyramidBuilder.BottomPositions[1];
        var v2 = pyramidBuilder.TopPosition - pyramidBuilder.BottomPositions[1];
        var v3 = pyramidBuilder.BottomPositions[2] - pyramidBuilder.BottomPositions[1];
        // The two cross products are normals of the side faces meeting along the edge from
        // BottomPositions[1] to the apex, so their angle is 180° minus the dihedral angle there;
        // it needs at least three base points.
        var topAngle = Vector3D.AngleBetween(Vector3D.CrossProduct(v3, v2), Vector3D.CrossProduct(v2, v1));

        Storyboard.Children.Add(CreateAnimation(bottom, bottomAngle));
        Storyboard.Children.Add(CreateAnimation(left, topAngle));
        // The right group turns by the negated angle because its faces lie on the other side of
        // the fixed side 0.
        Storyboard.Children.Add(CreateAnimation(right, -topAngle));
    }

    protected override Point3D CalculateExpandingCenter(int type)
    {

        // 展开时，几何体中心始终为 PositionsList[0], PositionsList[1], PositionsList[SideCount] 三个点中心
        var points = Geometry3D.GeometryBuilder.Positions;
        var sideCount = Geometry3D.SideCount;
        // type is not used; expanding and folding share the same three-point center.
        return MathHelper.Center([points[0], points[1], points[sideCount]]);
    }

    protected override Point3D CalculateFoldingCenter()
    {
        // 对折时，几何体中心始终为 PositionsList[0], PositionsList[1], PositionsList[SideCount] 三个点中心
        var points = Geometry3D.GeometryBuilder.Positions;
        var sideCount = Geometry3D.SideCount;
        return MathHelper.Center([points[0], points[1], points[sideCount]]);
    }

    protected override Vector3D CalculateExpandingNormal(int type)
    {
        // 展开时，几何体绕 PositionsList[0], PositionsList[1], PositionsList[SideCount] 三个点组成的平面的法线旋转
        var points = Geometry3D.GeometryBuilder.Positions;
        var side = Geometry3D.SideCount;
        // The operand order of the cross product decides which side of the plane the normal faces;
        // swapping them flips its sign.
        var normal = Vector3D.CrossProduct(points[side] - points[0], points[1] - points[0]);
        normal.Normalize();
        return ApplyGeometryTransform(normal);
    }

    public override Vector3D CalculateExpandingUpDirection(int type)
    {
        // The up direction is world +Y carried through the geometry transform, whatever type is.
        return ApplyGeometryTransform(new Vector3D(0, 1, 0));
    }
}
