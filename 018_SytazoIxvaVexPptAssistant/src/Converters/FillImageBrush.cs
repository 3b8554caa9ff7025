/*
 * Bridges a binding to FillImageExtension.CreateAttachedBrush. The bound value is the target
 * element, and the converter parameter is a FillImageBrush whose Source, Edge and Background
 * supply the other arguments. Because the type is a DependencyObject, those three settings can be
 * set or bound in XAML on a parameter instance, while the shared Instance serves as the converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Sytazo.Windows;

namespace Sytazo.IxvaVex.PptAssistant.Converters
{
    internal class FillImageBrush : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Convert never reads this object's own properties, only the parameter's, so one shared
        /// instance can serve every binding.
        /// </summary>
        public static readonly FillImageBrush Instance = new FillImageBrush();

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(FillImageBrush), new PropertyMetadata(null));

        public static readonly DependencyProperty EdgeProperty =
            DependencyProperty.Register("Edge", typeof(Thickness), typeof(FillImageBrush), new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(FillImageBrush), new PropertyMetadata(null));


        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Thickness Edge
        {
            get => (Thickness)GetValue(EdgeProperty);
            set => SetValue(EdgeProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a FrameworkElement and the parameter a FillImageBrush, or
            // the cast throws.
            var target = (FrameworkElement)value;
            var fillBrush = (FillImageBrush)parameter;

            return FillImageExtension.CreateAttachedBrush(target, fillBrush.Source, fillBrush.Edge, fillBrush.Background);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A brush cannot be turned back into an element, so only one-way bindings work.
            throw new NotSupportedException();
        }
    }
}
