using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 三维空间平面投影
    /// </summary>
    public struct Plane3DProjection
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="normal3D">平面法向量。</param>
        /// <param name="normal">法向量在屏幕上的方向。</param>
        /// <param name="center3D">平面中心。</param>
        /// <param name="center">平面中心二维坐标。</param>
        /// <param name="vertices">平面顶点二维坐标。</param>
        public Plane3DProjection(Vector3D normal3D, Vector normal, Point3D center3D, Point center, IEnumerable<Point> vertices)
        {
            Normal3D = normal3D;
            Normal = normal;
            Center3D = center3D;
            Center = center;
            Vertices = vertices.ToList();
        }

        /// <summary>
        /// 平面法向量。
        /// </summary>
        public Vector3D Normal3D { get; }

        /// <summary>
        /// 法向量在屏幕上的方向。
        /// </summary>
        public Vector Normal { get; }

        /// <summary>
        /// 平面中心。
        /// </summary>
        public Point3D Center3D { get; }

        /// <summary>
        /// 平面中心二维坐标。
        /// </summary>
        public Point Center { get; }

        /// <summary>
        /// 平面顶点二维坐标。
        /// </summary>
        public IList<Point> Vertices { get; }
    }
}
