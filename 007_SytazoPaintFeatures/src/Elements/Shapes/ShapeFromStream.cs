/*
 * Builds a shape whose outline comes from path markup. MiniLanguageParser parses the markup into a
 * FreeShapeRenderer, and the renderer's PathGeometry becomes BaseGeometry and is also split into
 * one PathGeometry per figure in Geometries. The markup comes either from a caller that also
 * passes a size, or from an application resource keyed by the shape type. Scaling and mirroring
 * replay a copy of the renderer's geometry through a GeometryScalingVisitorDecorator and then
 * redraw, and GetShapePath returns the renderer's path data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Sytazo.Paint.Features.Elements.Shapes.MiniLanguages;
using Sytazo.Paint.Features.Elements.Shapes.Utils;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public class ShapeFromStream : ShapeBase
    {
        private readonly FreeShapeRenderer _renderer = new FreeShapeRenderer();

        public List<Geometry> Geometries { get; private set; } = new List<Geometry>();
        public Size SizeForUnkownShape { get; set; }

        public ShapeFromStream(string path, Size shapeSize)
        {
            // An empty path returns before anything is parsed, so the renderer stays empty and
            // Size and KeyPoints keep their defaults.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            InitGeometry(path);
            // This runs after InitGeometry, whose redraw has already set Size, so Size is assigned
            // again here to the requested size.
            SizeForUnkownShape = shapeSize;
            Size = SizeForUnkownShape;
            KeyPoints = new PointCollection(_renderer.AllPoints);
        }

        public ShapeFromStream(ShapeType shapeType)
        {
            ShapeType = shapeType;
            // The key becomes, for example, "Geometry.Love". Writing the geometry back out with
            // the invariant culture keeps the number format independent of the UI culture before
            // the text is parsed again.
            string key = "Geometry." + shapeType;
            var pathGeometry = (PathGeometry)Application.Current.FindResource(key);
            if (pathGeometry == null)
            {
                throw new InvalidOperationException($"{shapeType} 类型的形状不存在Geometry资源，无法创建。从 Application 资源里找不到 Key={key} 的资源");
            }
            InitGeometry(pathGeometry.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Size = _renderer.PathGeometry.Bounds.Size;
            KeyPoints = new PointCollection(_renderer.AllPoints);
        }

        private void InitGeometry(string path)
        {
            MiniLanguageParser.Visit(path, _renderer);
            IsClosed = _renderer.HasClosedSegments;
            RedrawGeometry();
        }

        public void RefreshSize(double scaleX, double scaleY)
        {
            // Scaling is about the centre of the current Size. The enumeration walks a clone,
            // while the decorator, which wraps the same renderer, receives the scaled segments.
            var visitorDecorator = new GeometryScalingVisitorDecorator(_renderer, scaleX, scaleY, new Point(Size.Width / 2, Size.Height / 2));
            PathGeometryEnumerator.Visit(_renderer.PathGeometry.Clone(), visitorDecorator);
            RedrawGeometry();
        }

        public override void RefreshKeyPoints()
        {
            RedrawGeometry();
        }

        public override void RedrawGeometry()
        {
            BuildGeometry();
            // FreeShape keeps the size given to the constructor, and every other type takes its
            // size from the geometry bounds.
            Size = ShapeType == ShapeType.FreeShape ? SizeForUnkownShape : BaseGeometry.Bounds.Size;
            SetTextLocationInfo();
            InvalidateVisual();
        }

        private void BuildGeometry()
        {
            BaseGeometry = _renderer.PathGeometry;
            Geometries.Clear();
            foreach (var itemFigure in _renderer.PathGeometry.Figures)
            {
                var itemGeometry = new PathGeometry();
                itemGeometry.Figures.Add(itemFigure);
                // Each per-figure geometry shares the base transform, so all the pieces line up
                // with BaseGeometry.
                itemGeometry.Transform = BaseGeometry.Transform;
                Geometries.Add(itemGeometry);
            }
        }

        public override void SetSymmetry()
        {
            // The mirror flag flips only for non-FreeShape types, yet the geometry below is
            // flipped with an x factor of -1 for every type.
            if (ShapeType != ShapeType.FreeShape)
            {
                IsMirror = !IsMirror;
            }
            var decorator = new GeometryScalingVisitorDecorator(_renderer, -1, 1, new Point(Size.Width / 2, Size.Height / 2));
            PathGeometryEnumerator.Visit(_renderer.PathGeometry.Clone(), decorator);
            RedrawGeometry();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            RefreshPen(DefaultPen);
            drawingContext.DrawGeometry(Fill, DefaultPen, BaseGeometry);
        }

        public override string GetShapePath()
        {
            return _renderer.GetPathData();
        }
    }
}
