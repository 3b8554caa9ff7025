/*
 * Describes where a shape's text editor sits: a width plus an inner and a container margin. When
 * built with explicit values, the layout is custom: Update scales only the width in proportion to
 * the shape and keeps the margins. Otherwise, Update calls a setter delegate
 * (ShapeBase.DefaultUpdateTextEditorLocationInfo unless one is passed in) and copies its
 * TextEditorLocationInfoSetResult.
 */
using System;
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes;

public struct TextEditorLocationInfoSetResult
{
    private double _width;

    public double Width
    {
        get => _width;
        // Negative widths are stored as 0.
        set => _width = Math.Max(value, 0);
    }

    public Thickness ContainerMargin { readonly get; set; }
    public Thickness Margin { readonly get; set; }
}

public class TextEditorLocationInfo
{
    internal const double MinTextWidth = 0;

    private static readonly TextEditorLocationInfoSetter DefaultTextEditorLocationInfoSetter =
        ShapeBase.DefaultUpdateTextEditorLocationInfo;

    private readonly double _scaleOfWidth;
    private double _width;

    public TextEditorLocationInfo()
    {
        ContainerMargin = new Thickness(0);
        Margin = new Thickness(0);
        TextEditorLocationInfoSetter = DefaultTextEditorLocationInfoSetter;
    }

    public TextEditorLocationInfo(TextEditorLocationInfoSetter setter)
    {
        TextEditorLocationInfoSetter = setter;
        ContainerMargin = new Thickness(0);
        Margin = new Thickness(0);
    }

    public TextEditorLocationInfo(Size elementSize, double width, Thickness margin, Thickness containerMargin)
    {
        IsTextLocationCustomize = true;
        Width = width;
        // The ratio is fixed at construction. Example: width 80 on a 200-wide element gives 0.4,
        // so Update with width 300 yields 120.
        _scaleOfWidth = width / elementSize.Width;
        Margin = margin;
        ContainerMargin = containerMargin;
        TextEditorLocationInfoSetter = DefaultTextEditorLocationInfoSetter;
    }

    public bool IsTextLocationCustomize { get; }

    public double Width
    {
        get => _width;
        private set => _width = Math.Max(value, 0);
    }

    public Thickness ContainerMargin { get; set; }
    public Thickness Margin { get; set; }

    public void Update(Size shapeSize)
    {
        // In the custom case, only the width tracks the new size, and the margins stay as
        // constructed.
        if (IsTextLocationCustomize)
        {
            Width = shapeSize.Width * _scaleOfWidth;
        }
        else
        {
            // The delegate's result replaces the width and both margins on every call.
            var result = TextEditorLocationInfoSetter(shapeSize);
            Width = result.Width;
            Margin = result.Margin;
            ContainerMargin = result.ContainerMargin;
        }
    }

    private TextEditorLocationInfoSetter TextEditorLocationInfoSetter { get; }
}
