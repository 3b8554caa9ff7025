/*
 * Lightweight WPF element that draws a text box border as one rectangle covering its full rendered
 * size, filled with Fill and stroked with BorderBrush at BorderThickness. The dash pattern comes
 * from BorderType through ParseBorderType. Every property is registered with AffectsRender, so
 * changing any of them triggers a fresh OnRender.
 */
using Sytazo.Paint.Framework.Controls.Texts;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Texts
{
    class TextBorder : FrameworkElement
    {
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        public double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public BorderType BorderType
        {
            get { return (BorderType)GetValue(BorderTypeProperty); }
            set { SetValue(BorderTypeProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // A new pen is built on every render, so property changes take effect with nothing
            // cached.
            var pen = new Pen(BorderBrush, BorderThickness);
            // WPF measures dash lengths in multiples of the pen thickness, and this pattern starts
            // at an offset of 1.
            pen.DashStyle = new DashStyle(ParseBorderType(BorderType), 1);
            // WPF centers the stroke on the rectangle's edge, so half of a thick border falls
            // outside the element's bounds.
            dc.DrawRectangle(Fill, pen, new Rect(0, 0, ActualWidth, ActualHeight));
        }

        private DoubleCollection ParseBorderType(BorderType type)
        {
            switch (type)
            {
                case BorderType.Normal:
                    return BorderDashArray.Normal;
                case BorderType.Dash:
                    return BorderDashArray.Dash;
                case BorderType.DotDash:
                    return BorderDashArray.DotDash;
                case BorderType.LongDash:
                    return BorderDashArray.LongDash;
                // None, and any value not listed above, gives no dash array.
                default:
                    return null;
            }
        }

        /// <summary>
        /// The four properties default to no fill, no border brush, zero thickness and
        /// BorderType.None.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill",
                typeof(Brush),
                typeof(TextBorder),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush",
                typeof(Brush),
                typeof(TextBorder),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness",
                typeof(double),
                typeof(TextBorder),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty BorderTypeProperty =
            DependencyProperty.Register("BorderType",
                typeof(BorderType),
                typeof(TextBorder),
                new FrameworkPropertyMetadata(BorderType.None, FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
