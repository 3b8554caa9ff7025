using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 查找 3D 元素所在的视口及其坐标变换。
    /// </summary>
    public static class Visual3DHelper
    {
        public static Viewport3DVisual GetViewport3DVisual(Visual3D visual)
        {
            WalkToViewport(visual, out var viewportVisual);
            return viewportVisual;
        }

        public static Viewport3D GetViewport3D(Visual3D visual)
        {
            var viewportVisual = GetViewport3DVisual(visual);
            return viewportVisual == null ? null : VisualTreeHelper.GetParent(viewportVisual) as Viewport3D;
        }

        /// <summary>
        /// 元素自身及其各级 3D 父元素变换的乘积。
        /// </summary>
        public static Matrix3D GetWorldTransform(Visual3D visual)
        {
            return WalkToViewport(visual, out _);
        }

        /// <summary>
        /// 元素坐标到相机坐标的变换。
        /// </summary>
        public static Matrix3D GetVisualToCameraTransform(Visual3D visual, Viewport3DVisual viewport)
        {
            var matrix = GetWorldTransform(visual);
            if (viewport?.Camera != null)
            {
                matrix.Append(Viewport3DHelper.GetViewMatrix(viewport.Camera));
            }

            return matrix;
        }

        /// <summary>
        /// 元素坐标到屏幕坐标（带深度）的变换；不在视口中时返回零矩阵。
        /// </summary>
        public static Matrix3D GetVisualToScreenTransform(Visual3D visual)
        {
            var matrix = WalkToViewport(visual, out var viewport);
            if (viewport?.Camera == null || viewport.Viewport.Width <= 0 || viewport.Viewport.Height <= 0)
            {
                return MathHelper.ZeroMatrix;
            }

            matrix.Append(Viewport3DHelper.GetViewProjectionScreenTransform(viewport.Camera, viewport.Viewport.Width, viewport.Viewport.Height));
            return matrix;
        }

        private static Matrix3D WalkToViewport(Visual3D visual, out Viewport3DVisual viewport)
        {
            var matrix = Matrix3D.Identity;
            viewport = null;
            System.Windows.DependencyObject current = visual;
            while (current is Visual3D visual3D)
            {
                if (visual3D.Transform != null)
                {
                    matrix.Append(visual3D.Transform.Value);
                }

                current = VisualTreeHelper.GetParent(visual3D);
            }

            viewport = current as Viewport3DVisual;
            return matrix;
        }
    }
}
