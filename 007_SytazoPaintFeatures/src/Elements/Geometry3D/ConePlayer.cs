/*
 * Builds the unfolding animation for a cone. The base turns about one bottom edge, and the side
 * faces on either side of the face that stays in place fold out in two opposite-turning halves.
 * InitializeStoryboard reads the apex and bottom points from the ConeBuilder and the face groups
 * from the Surfaces, Edges and Outlines children. It pairs each moving part with a hinge and
 * appends rotation animations to Storyboard. The two Calculate methods use the same middle bottom
 * points to give the normal and up direction of that face after unfolding.
 */
namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Media3D;

    /// <summary>
    ///     圆锥体的动画播放器。
    /// </summary>
    public class ConePlayer : Geometry3DPlayer<ConeVisual3D>
    {
        /// <summary>
        ///     初始化一个<see cref="ConePlayer" />的新实例。
        /// </summary>
        /// <param name="geometry">所关联的几何体。</param>
        public ConePlayer(ConeVisual3D geometry)
            : base(geometry)
        {
        }

        /// <summary>
        ///     初始化一个<see cref="ConePlayer" />的新实例。
        /// </summary>
        /// <param name="geometry">所关联的几何体。</param>
        /// <param name="duration">动画的持续时间。</param>
        public ConePlayer(ConeVisual3D geometry, Duration duration)
            : base(geometry, duration)
        {
        }

        /// <summary>
        ///     初始化动画动作 : 分解
        /// </summary>
        /// <param name="type">0:动画  1:设置初始矩阵</param>
        protected override void InitializeStoryboard(int type)
        {
            // The base setup runs before any cone-specific animation is appended to Storyboard.
            base.InitializeStoryboard(type);

            // The apex and bottom points used for every hinge come from the builder, so any other
            // builder type is rejected.
            var builder = Geometry3D.GeometryBuilder as ConeBuilder;
            if (builder == null)
            {
                throw new ArgumentException("ConeBuilder was expected.");
            }

            var surfaces = Geometry3D.Surfaces.Children;
            var edges = Geometry3D.Edges.Children;
            var outlines = Geometry3D.Outlines.Children;

            // Index 0 of each collection holds the side parts and index 1 holds the base, so all
            // three need at least two children.
            if (surfaces.Count < 2 || edges.Count < 2 || outlines.Count < 2)
            {
                throw new Exception("老实告诉我，这个圆锥体是不是假的？");
            }

            // The side faces come from surfaces[0] and the inner faces from edges[0]; both must be
            // Model3DGroup so that their Children can be indexed per face.
            var surface = surfaces[0] as Model3DGroup;
            var internalSurface = edges[0] as Model3DGroup;

            if (internalSurface == null || surface == null)
            {
                throw new Exception("别拿假的圆锥体来骗我，可好？");
            }

            // 锥顶坐标
            var topPoint = builder.Positions[0];
            // 底面坐标
            var bottomPoints = builder.BottomPoints;
            // 圆锥体各个表面
            var surfaceChildren = surface.Children;
            // 圆锥体内部表面
            var insideChildren = internalSurface.Children;
            // 前一半表面向下旋转，后一半表面向上旋转
            var pointLength = surfaceChildren.Count;
            // With 8 faces separatePoint is 4, so faces 0 to 3 fold down and 7 to 5 fold up; with
            // 7 faces it is 3, so faces 0 to 2 fold down and 6 to 4 fold up.
            var separatePoint = pointLength / 2;

            var internalDownwardAnimationComponents = new List<Model3D>();
            var internalDownwardHinges = new List<Hinge>();
            var downwardAnimationComponents = new List<Model3D> { outlines.First() };
            // The first outline leads the list on a hinge at bottomPoints[0], which keeps
            // components and hinges paired by index. Each downward hinge points along bottom minus
            // apex.
            var downwardHinges = new List<Hinge> { new Hinge(bottomPoints[0], bottomPoints[0] - topPoint) };

            for (var i = 0; i < separatePoint; ++i)
            {
                // The same Hinge object goes into the inner and outer lists, so inside and outside
                // face i turn about one axis.
                var hinge = new Hinge(bottomPoints[i + 1], bottomPoints[i + 1] - topPoint);
                internalDownwardAnimationComponents.Add(insideChildren[i]);
                downwardAnimationComponents.Add(surfaceChildren[i]);
                internalDownwardHinges.Add(hinge);
                downwardHinges.Add(hinge);
            }

            var internalUpwardAnimationComponents = new List<Model3D>();
            var internalUpwardHinges = new List<Hinge>();
            var upwardAnimationComponents = new List<Model3D> { outlines.Last() };
            // BottomPoints must hold at least pointLength + 1 points. The hinge direction is
            // reversed to top minus bottom, matching the opposite turn of this half.
            var upwardHinges = new List<Hinge> { new Hinge(bottomPoints[pointLength], topPoint - bottomPoints[pointLength]) };

            // The loop stops above separatePoint, so face separatePoint is in neither half and
            // stays in place as the face the base is hinged to.
            for (var i = pointLength - 1; i > separatePoint; --i)
            {
                var hinge = new Hinge(bottomPoints[i], topPoint - bottomPoints[i]);
                internalUpwardAnimationComponents.Add(insideChildren[i]);
                upwardAnimationComponents.Add(surfaceChildren[i]);
                internalUpwardHinges.Add(hinge);
                upwardHinges.Add(hinge);
            }

            // 向下旋转动画
            Storyboard.Children.Add(
                CreateAnimation(
                    new List<HingedComponents>
                    {
                        new HingedComponents(
                                    new List<Model3D> { edges[1] },
                                    new List<Hinge>
                                    {
                                        new Hinge(
                                            bottomPoints[separatePoint],
                                            bottomPoints[separatePoint + 1] - bottomPoints[separatePoint])
                                    })
                    },
                    180d - MathHelper.RadiansToDegree(Math.Atan2(Geometry3D.Height, Geometry3D.Radius))));

            // Like edges[1] above, surfaces[1] turns on the hinge along the bottom edge from
            // bottomPoints[separatePoint] to bottomPoints[separatePoint + 1]. It turns by 180
            // minus atan2(Height, Radius) in degrees; for Height equal to Radius that is 180 − 45
            // = 135.
            Storyboard.Children.Add(
                CreateAnimation(
                    new List<HingedComponents>
                    {
                        new HingedComponents(
                                    new List<Model3D> { surfaces[1] },
                                    new List<Hinge>
                                    {
                                        new Hinge(
                                            bottomPoints[separatePoint],
                                            bottomPoints[separatePoint + 1] - bottomPoints[separatePoint])
                                    })
                    },
                    180d - MathHelper.RadiansToDegree(Math.Atan2(Geometry3D.Height, Geometry3D.Radius))));

            // Each side angle is 360 / pointLength times Height / sqrt(Height² + Radius²); for
            // Height equal to Radius and 8 faces that is 45 × 0.7071 ≈ 31.8 degrees. All four side
            // animations use this value.
            Storyboard.Children.Add(
                CreateAnimation(
                    new List<HingedComponents>
                    {
                        new HingedComponents(
                            internalDownwardAnimationComponents,
                            internalDownwardHinges)
                    },
                    360d / pointLength * Math.Sin(Math.Atan2(Geometry3D.Height, Geometry3D.Radius)) ));

            Storyboard.Children.Add(
                CreateAnimation(
                    new List<HingedComponents>
                    {
                        new HingedComponents(
                            downwardAnimationComponents,
                            downwardHinges)
                    },
                    360d / pointLength * Math.Sin(Math.Atan2(Geometry3D.Height, Geometry3D.Radius))));

            // 向上旋转动画
            Storyboard.Children.Add(
                CreateAnimation(
                    new List<HingedComponents>
                    {
                        new HingedComponents(
                            internalUpwardAnimationComponents,
                            internalUpwardHinges)
                    },
                    360d / pointLength * Math.Sin(Math.Atan2(Geometry3D.Height, Geometry3D.Radius))));

            // The upward outer faces move together with the last outline, on the reversed hinges
            // built above.
            Storyboard.Children.Add(
                CreateAnimation(
                    new List<HingedComponents>
                    {
                        new HingedComponents(
                            upwardAnimationComponents,
                            upwardHinges)
                    },
                    360d / pointLength * Math.Sin(Math.Atan2(Geometry3D.Height, Geometry3D.Radius))));
        }

        /// <summary>
        ///     计算拓展动画结束后，模型的法向量
        /// </summary>
        protected override Vector3D CalculateExpandingNormal(int type)
        {
            // Without a ConeBuilder there are no cone points to work from, so the base class
            // normal is returned.
            var builder = Geometry3D.GeometryBuilder as ConeBuilder;
            if (builder == null)
            {
                return base.CalculateExpandingNormal(type);
            }

            var a = builder.TopPoint;
            var bList = builder.BottomPoints;
            // When BottomPoints.Count / 2 equals separatePoint (for example 9 points with 8 faces
            // gives 4), b1 and b2 are the ends of the edge the base is hinged on.
            var count = bList.Count / 2;
            var b1 = bList[count];
            var b2 = bList[count + 1];

            // The cross product of apex-to-b2 and apex-to-b1 is perpendicular to the plane through
            // the apex, b1 and b2. Swapping the operands would flip its sign.
            var normal = Vector3D.CrossProduct(a - b2, a - b1);

            // The raw vector is passed through ApplyGeometryTransform before it is returned.
            normal = ApplyGeometryTransform(normal);

            return normal;
        }

        /// <summary>
        ///     模型动作在最后一帧时，上边框线展开后要与物体平面相切
        /// </summary>
        public override Vector3D CalculateExpandingUpDirection(int type)
        {
            var builder = Geometry3D.GeometryBuilder as ConeBuilder;
            if (builder == null)
            {
                return base.CalculateExpandingNormal(type);
            }

            var topPoint = builder.TopPoint;
            var bList = builder.BottomPoints;
            var count = bList.Count / 2;
            // This is the same bottom point as b1 in the normal calculation.
            var bPoint = bList[count];

            // The vector runs from that bottom point to the apex, along a slant edge lying in the
            // plane of the face that stays in place.
            var upDir = topPoint - bPoint;

            upDir = ApplyGeometryTransform(upDir);

            return upDir;
        }
    }
}
