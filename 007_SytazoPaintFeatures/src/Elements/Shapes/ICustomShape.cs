/*
 * Contracts for custom shapes. A builder checks whether a ShapeSaveInfo describes a custom shape
 * and builds one. The built shape exposes its ShapeBase and resizes through RefreshSize, and a
 * preview provider draws a line preview between two points.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using Sytazo.Paint.Features.Storage.SaveInfo;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public interface ICustomShape : IShapeBase
    {
        void RefreshSize(Size size);
    }

    public interface ICustomShapeBuilder
    {
        bool IsCustomShape(ShapeSaveInfo shapeSaveInfo);
        ICustomShape Build(ShapeSaveInfo shapeSaveInfo);
    }

    public interface ICustomShapePreviewProvider
    {
        /// <summary>
        /// 构建线条预览
        /// </summary>
        Visual BuildLineview(Point firstPoint, Point secondPoint);
    }

    public interface IShapeBase
    {
        ShapeBase ShapeBase { get; }
    }
}
