using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 逐步添加图元并生成三角网格。
    /// </summary>
    public class MeshBuilder
    {
        private readonly Point3DCollection _positions = new Point3DCollection();

        private readonly Int32Collection _triangleIndices = new Int32Collection();

        /// <summary>
        /// 添加圆台（两端半径可不同的圆锥）。
        /// </summary>
        /// <param name="origin">底面中心。</param>
        /// <param name="direction">轴方向。</param>
        /// <param name="baseRadius">底面半径。</param>
        /// <param name="topRadius">顶面半径。</param>
        /// <param name="height">高度。</param>
        /// <param name="baseCap">是否封闭底面。</param>
        /// <param name="topCap">是否封闭顶面。</param>
        /// <param name="thetaDiv">圆周分段数。</param>
        public void AddCone(Point3D origin, Vector3D direction, double baseRadius, double topRadius, double height,
            bool baseCap, bool topCap, int thetaDiv)
        {
            direction.Normalize();
            var u = Vector3D.CrossProduct(direction, Math.Abs(direction.Y) < 0.9 ? new Vector3D(0, 1, 0) : new Vector3D(1, 0, 0));
            u.Normalize();
            var v = Vector3D.CrossProduct(direction, u);
            var top = origin + direction * height;

            var start = _positions.Count;
            for (var i = 0; i < thetaDiv; i++)
            {
                var angle = 2 * Math.PI * i / thetaDiv;
                var radial = u * Math.Cos(angle) + v * Math.Sin(angle);
                _positions.Add(origin + radial * baseRadius);
                _positions.Add(top + radial * topRadius);
            }

            for (var i = 0; i < thetaDiv; i++)
            {
                var b0 = start + 2 * i;
                var t0 = b0 + 1;
                var b1 = start + 2 * ((i + 1) % thetaDiv);
                var t1 = b1 + 1;
                AddTriangle(b0, b1, t1);
                AddTriangle(b0, t1, t0);
            }

            if (baseCap)
            {
                AddCap(origin, start, thetaDiv, true);
            }

            if (topCap)
            {
                AddCap(top, start + 1, thetaDiv, false);
            }
        }

        /// <summary>
        /// 生成网格。
        /// </summary>
        public MeshGeometry3D ToMesh(bool freeze)
        {
            var mesh = new MeshGeometry3D
            {
                Positions = _positions.Clone(),
                TriangleIndices = _triangleIndices.Clone()
            };
            if (freeze)
            {
                mesh.Freeze();
            }

            return mesh;
        }

        private void AddCap(Point3D center, int first, int thetaDiv, bool reverse)
        {
            var centerIndex = _positions.Count;
            _positions.Add(center);
            for (var i = 0; i < thetaDiv; i++)
            {
                var a = first + 2 * i;
                var b = first + 2 * ((i + 1) % thetaDiv);
                if (reverse)
                {
                    AddTriangle(centerIndex, b, a);
                }
                else
                {
                    AddTriangle(centerIndex, a, b);
                }
            }
        }

        private void AddTriangle(int a, int b, int c)
        {
            _triangleIndices.Add(a);
            _triangleIndices.Add(b);
            _triangleIndices.Add(c);
        }
    }
}
