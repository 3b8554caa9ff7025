/*
 * Builds the unfolding animation for a prism with n sides. The bottom and top faces swing 90
 * degrees about one of their edges. The side faces unfold as two hinged chains on either side of
 * side face 0, which is in neither chain and stays in place, and each hinge turns by 360/n
 * degrees. InitializeStoryboard relies on a fixed ordering of the geometry's models and on the
 * builder's BottomPositions and TopPositions. Both the expanding and folding centers and the
 * rotation normal come from positions 0, 1, n+1 and n.
 */
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

/// <summary>
/// 展示棱柱开合动画
/// </summary>
public class PrismPlayer : Geometry3DPlayer<PrismVisual3D>
{
    /// <summary>
    /// 构建棱柱开合动画展示器
    /// </summary>
    /// <param name="geometry">棱柱模型</param>
    public PrismPlayer(PrismVisual3D geometry)
        : base(geometry)
    {
    }

    /// <summary>
    /// 构建棱柱开合动画展示器
    /// </summary>
    /// <param name="geometry">棱柱模型</param>
    /// <param name="duration">动画持续时间</param>
    public PrismPlayer(PrismVisual3D geometry, Duration duration)
        : base(geometry, duration)
    {
    }

    /// <summary>
    /// 初始化动画
    /// </summary>
    /// <param name="type">展开方式</param>
    protected override void InitializeStoryboard(int type)
    {
        // The base call clears the storyboard and adds the camera animation; the hinge storyboards
        // added below start at zero and finish before the camera turn begins.
        base.InitializeStoryboard(type);
        #region 创建动画

        // The cast throws InvalidCastException if the builder is not a PrismBuilder.
        var prismBuilder = (PrismBuilder)Geometry3D.GeometryBuilder;
        int n = Geometry3D.SideCount;
        // The indexing below expects n bottom edges, then n top edges, then four lines per side
        // face starting at 2n; surfaces are bottom, top, then the side faces.
        var lines = Geometry3D.Edges.Children;
        var faces = Geometry3D.Surfaces.Children;

        // 底面
        var face1 = faces[0];
        // 底面边
        var face1Lines = Enumerable.Range(0, n).Select(index => lines[index]).ToList();
        // 底面轴
        var bottomHinge = new Hinge(prismBuilder.BottomPositions[0], prismBuilder.BottomPositions[1] - prismBuilder.BottomPositions[0]);

        // 顶面
        var face2 = faces[1];
        // 顶面边
        var face2Lines = Enumerable.Range(n, n).Select(index => lines[index]).ToList();
        // 顶面轴
        var topHinge = new Hinge(prismBuilder.TopPositions[0], prismBuilder.TopPositions[0] - prismBuilder.TopPositions[1]);
        
        // 侧面，除去顶面和底面
        var sideSurfaces = faces.Skip(2).ToList();
        // 侧面边
        var sideLines = lines.Skip(n * 2).ToArray();

        // 侧面集合（左侧）
        // 侧面的索引值，为斜折前，与底面连接的四边形模型的索引列表
        int[] sideIndexLeft = Enumerable.Range(1, n / 2).ReverseAsEnumerable().ToArray();

        // Integer division splits side faces 1 to n-1 between the two chains. Example: for n = 6
        // the left chain takes faces 1 to 3 (in the order ReverseAsEnumerable gives) and the right
        // chain takes 4 and 5; for n = 5 they take 1 to 2 and 3 to 4.
        int[] sideIndexRight = Enumerable.Range(n / 2 + 1, n - (n / 2 + 1)).ToArray();
        // 构建左侧面集合
        // 获取左侧对应的四边形三角化模型对象，并转换为集合
        var sideSurfacesFront = sideIndexLeft
            .Select(index => sideSurfaces[index])
            .ToList();
        // 获取左侧对应的四边形线条模型对象，并转换为集合
        var sideLinesLeft1 = sideIndexLeft
            .Select(index => sideLines[index * 4])
            .ToList();
        var sideLinesLeft2 = sideIndexLeft
            .Select(index => sideLines[index * 4 + 1])
            .ToList();
        var sideLinesLeft3 = sideIndexLeft
            .Select(index => sideLines[index * 4 + 2])
            .ToList();
        var sideLinesLeft4 = sideIndexLeft
            .Select(index => sideLines[index * 4 + 3])
            .ToList();
        // 获取侧面对应左侧四组旋转铰链
        var sideHingesList1 = sideIndexLeft
            .Select(index => new Hinge(prismBuilder.BottomPositions[index], prismBuilder.TopPositions[index] - prismBuilder.BottomPositions[index]))
            .ToList();

        // 构建右侧面集合
        // 获取右侧对应的四边形三角化模型对象，并转换为集合
        var sideSurfacesBack = sideIndexRight
            .Select(index => sideSurfaces[index])
            .ToList();
        // 获取右侧对应的四边形线条模型对象，并转换为集合
        var sideLinesRight1 = sideIndexRight
            .Select(index => sideLines[index * 4])
            .ToList();
        var sideLinesRight2 = sideIndexRight
            .Select(index => sideLines[index * 4 + 1])
            .ToList();
        var sideLinesRight3 = sideIndexRight
            .Select(index => sideLines[index * 4 + 2])
            .ToList();
        var sideLinesRight4 = sideIndexRight
            .Select(index => sideLines[index * 4 + 3])
            .ToList();
        // 获取侧面对应右侧四组旋转铰链
        var sideHingesList2 = sideIndexRight.Select(index => (index + 1) % n)
            .Select(index => new Hinge(prismBuilder.BottomPositions[index], prismBuilder.TopPositions[index] - prismBuilder.BottomPositions[index]))
            .ToList();

        #region 创建面动画

        // 底面，顶面动画标识单元
        var surfaces = new List<HingedComponents>()
        {
            new(new List<Model3D>(1)
            {
                face1
            }, 
            new List<Hinge>(1)
            {
                bottomHinge
            }),
        };
        
        // Each bottom edge gets its own one-component entry with the bottom hinge so it turns with
        // the bottom face; the top edges are handled the same way below.
        surfaces.AddRange(face1Lines.Select(x => new HingedComponents(new List<Model3D>(1){x}, new List<Hinge>(1){bottomHinge})));

        surfaces.Add(new HingedComponents(new List<Model3D>(1)
        {
            face2,
        }, new List<Hinge>(1)
        {
            topHinge,
        }));

        surfaces.AddRange(face2Lines.Select(x => new HingedComponents(new List<Model3D>(1){x}, new List<Hinge>(1){topHinge})));

        // 侧面动画标识单元
        var sideXComponents = new List<HingedComponents>()
        {
            // 左侧面对应旋转动画标识
            new(sideSurfacesFront, sideHingesList1),
            new(sideLinesLeft1, sideHingesList1),
            new(sideLinesLeft2, sideHingesList1),
            new(sideLinesLeft3, sideHingesList1),
            new(sideLinesLeft4, sideHingesList1),
        };

        // Right faces hinge at vertex (index + 1) % n, while left faces hinge at vertex index, and
        // both axes run from bottom to top position. For n = 6, face 5 turns about vertex 0, the
        // edge next to face 0.
        var sideYComponents = new List<HingedComponents>()
        {
            // 右侧面对应旋转动画标识
            new(sideSurfacesBack, sideHingesList2),
            new(sideLinesRight1, sideHingesList2),
            new(sideLinesRight2, sideHingesList2),
            new(sideLinesRight3, sideHingesList2),
            new(sideLinesRight4, sideHingesList2),
        };
        #endregion
        // 旋转角度
        var angle = 360d / n;

        #region 为了使动画缓冲添加底面与顶面旋转动画
        // These entries use the default 90 degrees, so the bottom and top faces animate to -90.
        // The top hinge axis runs from top position 1 to 0, opposite in direction to the bottom
        // axis.
        Storyboard.Children.Add(CreateAnimation(surfaces));
        #endregion
        // The left chain animates to -angle and the right chain to +angle, because the negated
        // argument flips the target. For n = 6 each hinge turns 60 degrees, so the first face in a
        // three-hinge chain turns 180 degrees in total.
        Storyboard.Children.Add(CreateAnimation(sideXComponents, angle));
        Storyboard.Children.Add(CreateAnimation(sideYComponents, -angle));
        #endregion
    }

    /// <summary>
    /// 获取展开中心点
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <returns>展开中心点</returns>
    protected override Point3D CalculateExpandingCenter(int type)
    {
        var positions = Geometry3D.GeometryBuilder.Positions;
        int n = Geometry3D.SideCount;
        // 获取前侧四边形四个顶点组成的集合
        var frontSideSet = new List<Point3D> { positions[0], positions[1], positions[n + 1], positions[n] };
        // This is the center of the four corners at positions 0, 1, n+1 and n.
        return MathHelper.Center(frontSideSet);
    }

    /// <summary>
    /// 获取折叠中心点
    /// </summary>
    /// <returns>折叠中心点</returns>
    protected override Point3D CalculateFoldingCenter()
    {
        var positions = Geometry3D.GeometryBuilder.Positions;
        int n = Geometry3D.SideCount;
        // 获取前侧四边形四个顶点组成的集合
        var frontSideSet = new List<Point3D> { positions[0], positions[1], positions[n + 1], positions[n] };
        // Same corners as the expanding center, so expansion and folding report the same point.
        return MathHelper.Center(frontSideSet);
    }

    /// <summary>
    /// 获取绕轴旋转的方向
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <returns>绕轴旋转的方向</returns>
    protected override Vector3D CalculateExpandingNormal(int type)
    {
        var positions = Geometry3D.GeometryBuilder.Positions;
        int n = Geometry3D.SideCount;
        // Example: positions[0] = (0,0,0), positions[n] = (0,0,1) and positions[1] = (1,0,0) give
        // (0,1,0); swapping the operands would flip the sign. The vector is normalized before the
        // geometry transform is applied.
        var vector = Vector3D.CrossProduct
        (
            positions[n] - positions[0],
            positions[1] - positions[0]
        );

        vector.Normalize();

        return ApplyGeometryTransform(vector);
    }

    /// <summary>
    /// 获取展开后正反面展示方向
    /// </summary>
    /// <param name="type">展开方式</param>
    /// <returns>展开后正反面展示方向</returns>
    public override Vector3D CalculateExpandingUpDirection(int type)
    {
        // The up vector (0,1,0), in place of the base (0,0,-1), carried into the geometry's
        // current orientation.
        var up = new Vector3D(0, 1, 0);
        var upActiveTransform = ApplyGeometryTransform(up);
        
        return upActiveTransform;
    }
}
