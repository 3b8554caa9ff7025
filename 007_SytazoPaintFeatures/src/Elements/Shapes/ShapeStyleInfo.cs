/*
 * Static holders for shape style values. ShapeReferenceInfo keeps settable fill, stroke, line,
 * dash and font values shared by all callers, and FreeShapeInfo holds one fixed stroke brush.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Sytazo.Paint.Features.Elements.Shapes.Utils;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Media;
using Sytazo.Windows.TextEditorPlus.Api;

namespace Sytazo.Paint.Features.Elements.Shapes;

public static class ShapeReferenceInfo
{
    /// <summary>
    /// Fill and Stroke start null, StrokeThickness starts as NaN, LineType starts Solid and
    /// DashStyle starts None.
    /// </summary>
    public static Brush Fill { get; set; } = null;
    public static double StrokeThickness { get; set; } = double.NaN;  //为double.NaN表示StrokeThickness并不改变
    public static Brush Stroke { get; set; } = null;
    public static LineType LineType { get; set; } = LineType.Solid;
    public static DashStyleType DashStyle { get; set; } = DashStyleType.None;

    public static double FontSize { get; set; }
    public static Brush FontForeground { get; set; }
    
    /// <summary>
    /// Obsolete with error set to true, so any code that references FontFamily fails to compile. It
    /// is also hidden from editor completion.
    /// </summary>
    [Obsolete("为了有更好的字体回退策略，请使用 FontName 替代。", true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static string FontFamily { get; set; }

    public static FontName FontName { get; set; }
}

public static class FreeShapeInfo
{
    public static readonly SolidColorBrush FreeStroke = BrushCreator.GetOrCreate("#FF166ee1");
}
