using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Images
{
    internal static class GeometryHelper
    {
        /// <summary>
        /// 将几何图形以其边界左上角为原点缩放到指定尺寸。
        /// </summary>
        public static Geometry GetResizeGeometry(Geometry geometry, Size size)
        {
            var bounds = geometry.Bounds;
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0)
            {
                return geometry;
            }

            var matrix = Matrix.Identity;
            matrix.ScaleAt(size.Width / bounds.Width, size.Height / bounds.Height, bounds.X, bounds.Y);
            var result = PathGeometry.CreateFromGeometry(geometry);
            result.Transform = new MatrixTransform(matrix);
            return result;
        }
    }
}
