// Stand-in for Sytazo.Paint.Framework.GeometryClipper (the maker's whiteboard framework).
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Clips an element's content to a geometry scaled to a size.
    /// </summary>
    public static class GeometryClipper
    {
        public static readonly DependencyProperty PictureCropToShapeInfoProperty = DependencyProperty.RegisterAttached(
            "PictureCropToShapeInfo", typeof(object), typeof(GeometryClipper), new PropertyMetadata(null));

        public static void Clip(UIElement element, Geometry geometry, Size size)
        {
            var bounds = geometry.Bounds;
            var clip = geometry.Clone();
            if (!bounds.IsEmpty && bounds.Width > 0 && bounds.Height > 0)
            {
                clip.Transform = new MatrixTransform(size.Width / bounds.Width, 0, 0, size.Height / bounds.Height,
                    -bounds.X * size.Width / bounds.Width, -bounds.Y * size.Height / bounds.Height);
            }
            else
            {
                clip = new EllipseGeometry(new Rect(size));
            }

            element.Clip = clip;
        }

        public static void Clear(UIElement element) => element.ClearValue(UIElement.ClipProperty);
    }
}
