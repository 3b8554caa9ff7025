/*
 * Code-behind for a small floating window that shows InfoText next to a given point. SetLocation
 * offsets the window 20 right and 20 down and shows it on first use. HideWindow hides it.
 * _isShowed keeps Show and Hide from being repeated. DataContext is the window itself, so the XAML
 * can bind to InfoText.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public partial class ShapeInfoBar
    {
        /// <summary>
        /// Registered under the name InfoText, so bindings use that name rather than the field's
        /// name.
        /// </summary>
        public static readonly DependencyProperty TipTextProperty = DependencyProperty
            .Register(nameof(InfoText),
                typeof(string),
                typeof(ShapeInfoBar));

        private bool _isShowed;

        public ShapeInfoBar()
        {
            InitializeComponent();
            DataContext = this;
            _isShowed = false;
        }

        public void SetLocation(Point point)
        {
            // Coordinates outside int range, and NaN (every comparison with it is false), are
            // ignored and leave the window where it was.
            if (!IsNeededNum(point.X) || !IsNeededNum(point.Y))
            {
                return;
            }

            Left = point.X + 20;
            Top = point.Y + 20;

            if (_isShowed)
            {
                return;
            }

            _isShowed = true;
            Show();
        }

        private bool IsNeededNum(double x)
        {
            return x > int.MinValue && x < int.MaxValue;
        }

        public void HideWindow()
        {
            if (!_isShowed)
            {
                return;
            }

            _isShowed = false;
            Hide();
        }

        public string InfoText
        {
            get => (string) GetValue(TipTextProperty);
            set => SetValue(TipTextProperty, value);
        }
    }
}
