/*
 * Shared default fill and stroke brushes for shapes, both obtained from BrushCreator.GetOrCreate
 * with the same hex color string.
 */
using System.Windows.Media;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Shapes;

public static class ShapeDefaultInfo
{
    public static readonly SolidColorBrush DefaultFill = BrushCreator.GetOrCreate("#FF166ee1");
    public static readonly SolidColorBrush DefaultStroke = BrushCreator.GetOrCreate("#FF166ee1");
}
