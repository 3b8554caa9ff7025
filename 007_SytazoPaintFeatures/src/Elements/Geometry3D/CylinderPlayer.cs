/*
 * Builds the unrolling animation of a cylinder from a CylinderBuilder's top and bottom rim points
 * and the visual's models. It throws unless the models are laid out as a top face, a bottom face
 * and a group of n side strips, with n + 1 points on each rim. The strip at index half is not
 * added to any chain. The top and bottom faces and two edge models turn 90 degrees about that
 * strip's rim edges, while the strips and edges on each side are collected into hinge chains
 * running outward and animated by 360 / n degrees. The expanding normal is taken from the same
 * middle strip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Sytazo.Paint.Features.Elements.Geometry3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 圆柱的动画
    /// </summary>
    /// <remarks>
    /// 每一边的边数必须是偶数
    /// </remarks>
    public class CylinderPlayer : Geometry3DPlayer<CylinderVisual3D>
    {
        #region 构造函数

        public CylinderPlayer(CylinderVisual3D geometry) : base(geometry) 
        {
        }

        public CylinderPlayer(CylinderVisual3D geometry, Duration duration) : base(geometry, duration)
        {
        }

        #endregion

        #region 实现基类抽象方法

        protected override void InitializeStoryboard(int type)
        {
            base.InitializeStoryboard(type);

            // 圆柱体特有的组件
            if (!(Geometry3D.GeometryBuilder is CylinderBuilder cylinderBuilder))
            {
                throw new ArgumentException("CylinderBuilder was expected.");
            }

            IList<Point3D> topPoints = cylinderBuilder.TopPoints;

            IList<Point3D> bottomPoints = cylinderBuilder.BottomPoints;

            // 圆柱特有的面像下面这样组成
            /*
             *  surface0是顶部的面
             *  surface1是底部的面
             *  surface2是烤面包片，偶数个面
             *  
             *      .
             *   .     .
             * .         .
             *   .     .
             *      .
             *
             */
            Model3DCollection surfaces = Geometry3D.Surfaces.Children;

            // Indices 0, 1 and 2 are read below, so fewer than three surfaces are rejected.
            if (surfaces.Count < 3)
            {
                throw new Exception("这可能是一个假的圆柱体，至少不是我想要的圆柱体！");
            }

            var topSurface = surfaces[0];

            var bottomSurface = surfaces[1];

            // 去掉头上那两个最重要的面，中间那个烤面包片每个面都有特殊角色，他应该是唯一的
            if (!(surfaces[2] is Model3DGroup subSurfaceGroup))
            {
                throw new Exception("这可能是一个假的圆柱体，为什么要这样对我？");
            }

            var subSurfaces = subSurfaceGroup.Children;

            // 上下点数目应该是一样的
            if (topPoints.Count - 1 != subSurfaces.Count || bottomPoints.Count - 1 != subSurfaces.Count)
            {
                // n strips need n + 1 points along each rim, since the unrolled sheet keeps both
                // end points. With 8 strips there are 9 points, indices 0–8, which keeps
                // bottomPoints[end] below in range.
                throw new Exception("纳尼？别骗我，这绝对是假的圆柱体！");
            }

            // 因为中轴一定是两个点，所以相关的东西是一样多的
            // 构成顶面的描边是两个圆弧，它们的数目只能是一样的
            Model3DCollection surfaceEdges = Geometry3D.Outlines.Children;

            // 构成圆柱体的面的描边
            Model3DCollection subEdges = Geometry3D.Edges.Children;

            // subEdges[0] through subEdges[3] are all read below.
            if (subEdges.Count < 4)
            {
                throw new Exception("这可能是一个假的圆柱体，至少不是我想要的圆柱体！");
            }

            // 构成圆柱体的位置
            // 根据分析，以0为中心，对称的两个位置一样
            if (!(subEdges[0] is Model3DGroup topSubEdgeGroup) || !(subEdges[2] is Model3DGroup bottomSubEdgeGroup))
            {
                throw new Exception("这可能是一个假的圆柱体，为什么要这样对我？");
            }

            // Both edge groups are indexed up to end - 1, so each must hold at least end models.
            var topSubEdges = topSubEdgeGroup.Children;

            var bottomSubEdges = bottomSubEdgeGroup.Children;

            // 中点到两边对称方向移动后应该结束
            // 为了让动画顺滑，移动到结束点的时候，应该已经弯曲到大致成为一个圆柱体了
            int end = subSurfaces.Count;
            // With n = 8 strips there are 9 rim points and half = 4, so strip 4 is the middle
            // strip that neither loop below adds.
            int half = topPoints.Count / 2;

            List<Model3D> bottomModels1 = new List<Model3D>();
            List<Model3D> bottomModels2 = new List<Model3D>();
            List<Hinge> bottomHinges = new List<Hinge>();

            List<Model3D> topModels1 = new List<Model3D> { surfaceEdges.First() };
            // The top outline leads this chain with a hinge along rim point 0, followed by one
            // hinge per strip boundary 1 to half, so models and hinges stay equal in number.
            List<Hinge> topHinges = new List<Hinge> { new Hinge(topPoints[0], bottomPoints[0] - topPoints[0]) };

            // For n = 8 this runs i = 0..3. It makes hinges at rim points 1–4 along the
            // top-to-bottom side line, and collects top edges 0–3, bottom edges 7, 6, 5, 4 and
            // strips 0–3. Each bottomHinge is shared by two chains.
            for (int i = 0; i < half; i++)
            {
                var bottomHinge = new Hinge(topPoints[i + 1], bottomPoints[i + 1] - topPoints[i + 1]);

                bottomModels1.Add(topSubEdges[i]);
                bottomModels2.Add(bottomSubEdges[end - 1 - i]);
                bottomHinges.Add(bottomHinge);

                topModels1.Add(subSurfaces[i]);
                topHinges.Add(bottomHinge);
            }

            List<Model3D> topModels2 = new List<Model3D>();
            List<Model3D> bottomModels3 = new List<Model3D>();
            List<Hinge> topHinges2 = new List<Hinge>();

            List<Model3D> bottomModels4 = new List<Model3D> { surfaceEdges.Last() };
            // This chain starts from the last outline, with a hinge at the far rim point end (8
            // for n = 8). Its axis runs bottom-to-top, the opposite of the first side.
            List<Hinge> bottomHinges2 = new List<Hinge> { new Hinge(bottomPoints[end], topPoints[end] - bottomPoints[end]) };

            // For n = 8 this runs i = 7, 6, 5, walking from the far end toward the middle strip.
            // It stops above half, so strip 4 is left out on this side too.
            for (int i = end - 1; i > half; i--)
            {
                var topHinge = new Hinge(bottomPoints[i], topPoints[i] - bottomPoints[i]);

                topModels2.Add(topSubEdges[i]);
                bottomModels3.Add(bottomSubEdges[end - 1 - i]);
                topHinges2.Add(topHinge);

                bottomModels4.Add(subSurfaces[i]);
                bottomHinges2.Add(topHinge);
            }

            // The top face and subEdges[1] hinge on the middle strip's top rim edge. The bottom
            // face and subEdges[3] hinge on its bottom rim edge, with the axis vector pointing the
            // other way. All four turn by 90 degrees in one animation.
            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>
                {
                    new HingedComponents(
                        new List<Model3D>
                        {
                            subEdges[1],
                        },
                        new List<Hinge>
                        {
                            new Hinge(topPoints[half], topPoints[half] - topPoints[half + 1]),
                        }),
                    new HingedComponents(
                        new List<Model3D>
                        {
                            topSurface
                        },
                        new List<Hinge>
                        {
                            new Hinge(topPoints[half], topPoints[half] - topPoints[half + 1]),
                        }),
                    new HingedComponents(
                        new List<Model3D>
                        {
                            subEdges[3],
                        },
                        new List<Hinge>
                        {
                            new Hinge(bottomPoints[half], bottomPoints[half + 1] - bottomPoints[half]),
                        }),
                    new HingedComponents(
                        new List<Model3D>
                        {
                            bottomSurface
                        },
                        new List<Hinge>
                        {
                            new Hinge(bottomPoints[half], bottomPoints[half + 1] - bottomPoints[half]),
                        }),} ,90));

            // Each side chain gets its own animation of 360 / n degrees, which is 45 for n = 8,
            // the exterior angle of a regular n-gon.
            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>()
                {
                    new HingedComponents(bottomModels1, bottomHinges)
                }, 360d / end));

            // Shares bottomHinges with the previous chain, so the top and bottom edge models on
            // this side turn about the same axes.
            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>()
                {
                    new HingedComponents(bottomModels2, bottomHinges)
                }, 360d / end));

            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>()
                {
                    new HingedComponents(topModels1, topHinges)
                }, 360d / end));

            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>()
                {
                    new HingedComponents(topModels2, topHinges2)
                }, 360d / end));

            // Shares topHinges2 with the far side's top edges, pairing them with the bottom edges
            // 0 upward.
            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>()
                {
                    new HingedComponents(bottomModels3, topHinges2)
                }, 360d / end));

            Storyboard.Children.Add(CreateAnimation(
                new List<HingedComponents>()
                {
                    new HingedComponents(bottomModels4, bottomHinges2)
                }, 360d / end));
        }
        
        protected override Vector3D CalculateExpandingNormal(int type)
        {
            // Falls back to the base normal when the builder is not a CylinderBuilder, where
            // InitializeStoryboard throws instead.
            if (!(Geometry3D.GeometryBuilder is CylinderBuilder cylinderBuilder))
            {
                return base.CalculateExpandingNormal(type);
            }

            IList<Point3D> topPoints = cylinderBuilder.TopPoints;

            IList<Point3D> bottomPoints = cylinderBuilder.BottomPoints;

            int half = topPoints.Count / 2;

            var point1 = topPoints[half];
            var point2 = bottomPoints[half];

            var point3 = topPoints[half + 1];
            var point4 = bottomPoints[half + 1];

            // The middle strip's two diagonals, from topPoints[half + 1] to bottomPoints[half] and
            // from bottomPoints[half + 1] to topPoints[half], give a vector perpendicular to that
            // strip. It is not normalized, so its length grows with the strip's size.
            var normal = Vector3D.CrossProduct(point2 - point3, point1 - point4);

            normal = ApplyGeometryTransform(normal);

            return normal;
        }

        public override Vector3D CalculateExpandingUpDirection(int type)
        {
            // The up direction is the model's Y axis passed through the geometry transform,
            // whatever the type.
            return ApplyGeometryTransform(new Vector3D(0, 1, 0));
        }
        #endregion

    }
}
