/*
 * Animates a cube by passing the builder's vertex positions and the edge and surface model
 * collections to CubeData. CubeHingeFactory then chooses the hinged components for the requested
 * type, and one animation of them is added to the storyboard. The expanding and folding centers
 * are both computed from vertices 4–7, and the expanding normal is perpendicular to the face those
 * vertices span.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Sytazo.Paint.Features.Elements.Geometry3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 立方体的动画
    /// </summary>
    public class CubePlayer : Geometry3DPlayer<CubeVisual3D>
    {
        #region 构造

        public CubePlayer(CubeVisual3D cube) : base(cube)
        {
        }

        public CubePlayer(CubeVisual3D cube, Duration duration) : base(cube, duration)
        {
        }

        #endregion

        #region 实现继承自基类抽象方法

        protected override void InitializeStoryboard(int type)
        {
            base.InitializeStoryboard(type);

            // 顶点，直接使用指定的顺序
            IList<Point3D> positions = Geometry3D.GeometryBuilder.Positions;

            Model3DCollection lines = Geometry3D.Edges.Children;

            Model3DCollection surfaces = Geometry3D.Surfaces.Children;

            // 对应的线和面
            CubeData cubeData = new CubeData(positions, lines, surfaces);

            // 构建各元素对应的旋转轴
            var hingedComponents = CubeHingeFactory.GetHinges(type, cubeData);

            // All components from the factory share one animation and one angle of 90 degrees, the
            // angle between adjacent cube faces.
            Storyboard.Children.Add(CreateAnimation(hingedComponents, 90d));
        }

        protected override Point3D CalculateExpandingCenter(int type)
        {
            IList<Point3D> positions = Geometry3D.GeometryBuilder.Positions;

            return MathHelper.Center(
                new List<Point3D>
                {
                    positions[4],
                    positions[5],
                    positions[6],
                    positions[7]
                });
        }

        protected override Point3D CalculateFoldingCenter()
        {
            IList<Point3D> positions = Geometry3D.GeometryBuilder.Positions;

            // Folding uses the same four vertices as expanding, so both directions center on the
            // same point.
            return MathHelper.Center(
                new List<Point3D>
                {
                    positions[4],
                    positions[5],
                    positions[6],
                    positions[7]
                });
        }

        protected override Vector3D CalculateExpandingNormal(int type)
        {
            IList<Point3D> positions = Geometry3D.GeometryBuilder.Positions;

            // The diagonals 4→6 and 5→7 of that face cross each other, so their cross product is
            // perpendicular to the face. It is normalized before the geometry transform is
            // applied.
            Vector3D normal = Vector3D.CrossProduct(positions[4] - positions[6],
                positions[5] - positions[7]);

            normal.Normalize();

            return ApplyGeometryTransform(normal);
        }

        #endregion
    }
}
