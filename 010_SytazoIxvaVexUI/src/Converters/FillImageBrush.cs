/*
 * A binding converter that builds a brush for the bound element from image settings held in
 * dependency properties. Convert takes the element from the bound value and the image Source, Edge
 * and Background from a FillImageBrush passed as the converter parameter, then hands all four to
 * FillImageExtension.CreateAttachedBrush. The converter's own properties are not read in Convert,
 * so the shared Instance can serve as the converter while a separate FillImageBrush carries the
 * settings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Windows;

namespace Sytazo.IxvaVex.UI.Converters;

internal class FillImageBrush : DependencyObject, IValueConverter
{
    public static readonly FillImageBrush Instance = new();

    public ImageSource Source
    {
        get => (ImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
        nameof(Source),
        typeof(ImageSource),
        typeof(FillImageBrush),
        new PropertyMetadata(default(ImageSource)));

    public Thickness Edge
    {
        get => (Thickness)GetValue(EdgeProperty);
        set => SetValue(EdgeProperty, value);
    }

    public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register(
        nameof(Edge),
        typeof(Thickness),
        typeof(FillImageBrush),
        new PropertyMetadata(default(Thickness)));

    public Brush Background
    {
        get => (Brush)GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }

    public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
        nameof(Background),
        typeof(Brush),
        typeof(FillImageBrush),
        new PropertyMetadata(default(Brush)));

    object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var frameworkElement = (FrameworkElement)value;
        // A parameter of another type throws InvalidCastException here, and a null parameter
        // passes the cast but fails on the property reads below.
        var fillImageObject = (FillImageBrush)parameter;

        return FillImageExtension.CreateAttachedBrush(
            frameworkElement,
            fillImageObject.Source,
            fillImageObject.Edge,
            fillImageObject.Background
        );
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // One-way only: pushing a brush back to the source is not supported.
        throw new NotSupportedException();
    }
}
