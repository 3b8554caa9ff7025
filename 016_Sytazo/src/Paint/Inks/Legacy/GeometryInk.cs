using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks.Legacy
{
    /// <summary>
    /// 以填充几何表示的静态笔迹
    /// </summary>
    public class GeometryInk : Element
    {
        public GeometryInk(Geometry geometry, Brush brush)
        {
            Geometry = geometry;
            Brush = brush;
            IsErasable = true;
        }

        public Geometry Geometry { get; }

        public Brush Brush { get; }

        public override Rect Bounds
        {
            get => Geometry.Bounds;
            set => base.Bounds = value;
        }

        protected override void OnRender(DrawingContext drawingContext) => drawingContext.DrawGeometry(Brush, null, Geometry);
    }
}
