using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 生成简单的 3D 模型。
    /// </summary>
    public static class Model3DBuilder
    {
        private const int ThetaDiv = 24;

        private const int PhiDiv = 12;

        /// <summary>
        /// 生成球体模型（未设置材质）。
        /// </summary>
        public static GeometryModel3D BuildSphere(Point3D center, double radius)
        {
            var positions = new Point3DCollection();
            var indices = new Int32Collection();
            for (var p = 0; p <= PhiDiv; p++)
            {
                var phi = Math.PI * p / PhiDiv;
                for (var t = 0; t <= ThetaDiv; t++)
                {
                    var theta = 2 * Math.PI * t / ThetaDiv;
                    positions.Add(new Point3D(
                        center.X + radius * Math.Sin(phi) * Math.Cos(theta),
                        center.Y + radius * Math.Cos(phi),
                        center.Z - radius * Math.Sin(phi) * Math.Sin(theta)));
                }
            }

            var row = ThetaDiv + 1;
            for (var p = 0; p < PhiDiv; p++)
            {
                for (var t = 0; t < ThetaDiv; t++)
                {
                    var a = p * row + t;
                    var b = a + row;
                    indices.Add(a);
                    indices.Add(b);
                    indices.Add(a + 1);
                    indices.Add(a + 1);
                    indices.Add(b);
                    indices.Add(b + 1);
                }
            }

            return new GeometryModel3D
            {
                Geometry = new MeshGeometry3D { Positions = positions, TriangleIndices = indices }
            };
        }
    }
}
