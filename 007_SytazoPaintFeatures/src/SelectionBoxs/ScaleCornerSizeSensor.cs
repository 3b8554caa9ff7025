/*
 * Collapses corners and widens the watched panel when the measured element gets too small for them
 * to fit. On attach it subscribes to the size target's SizeChanged and runs one adjustment, and
 * each later size change runs it again. Each axis is checked on its own against the first corner's
 * actual size. Below one corner the matching corners are hidden and the panel margin grows outward
 * by a third of the corner size; below two corners they are only hidden; otherwise their
 * visibility is restored.
 */
using System.Windows;
using static System.Windows.UIElement;
using Sytazo.Linq;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 缩放角落大小的监控器，当目标框太小时，有动画的过渡处理
    /// </summary>
    public class ScaleCornerSizeSensor : CornerSizeSensor
    {
        /// <summary>
        /// 尺寸监控对象
        /// </summary>
        public static readonly DependencyProperty SizeMonitorTargetProperty =
            DependencyProperty.Register(nameof(SizeMonitorTarget), typeof(FrameworkElement), typeof(CornerSizeSensor), new PropertyMetadata(default(FrameworkElement)));

        /// <summary>
        /// 目标对象
        /// </summary>
        public FrameworkElement SizeMonitorTarget
        {
            get => (FrameworkElement)GetValue(SizeMonitorTargetProperty);
            set => SetValue(SizeMonitorTargetProperty, value);
        }

        /// <summary>
        /// 获取尺寸监控对象
        /// </summary>
        private FrameworkElement SizeTarget => SizeMonitorTarget ?? (FrameworkElement)TargetPanel.Parent;

        protected override void OnAttach()
        {
            SizeTarget.SizeChanged += Panel_OnSizeChanged;
            AdjustCorners();
        }

        protected override void OnDetach()
        {
            // SizeTarget is resolved again here, so it must return the same element that OnAttach
            // subscribed to, or the handler is not removed.
            SizeTarget.SizeChanged -= Panel_OnSizeChanged;
        }

        private void Panel_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustCorners();
        }

        private void AdjustCorners()
        {
            // Needs at least one corner; its rendered size is the yardstick for both axes.
            var corner = Corners[0];
            var targetWidth = new double[] { corner.ActualWidth, corner.ActualWidth * 2 };
            var targetHeight = new double[] { corner.ActualHeight, corner.ActualHeight * 2 };
            double x = 0, y = 0;
            if (SizeTarget.ActualWidth < targetWidth[0])
            {
                // Example: a 15-wide corner on a 10-wide target gives x = 5, so the margin set
                // below pushes the panel out by 5 on each side.
                x = targetWidth[0] / 3;
                HorizontalCorners.ForEach(x => x.SetCurrentValue(VisibilityProperty, Visibility.Collapsed));
            }
            else if (SizeTarget.ActualWidth < targetWidth[1])
            {
                HorizontalCorners.ForEach(x => x.SetCurrentValue(VisibilityProperty, Visibility.Collapsed));
            }
            else
            {
                // InvalidateProperty drops the value set by SetCurrentValue, so visibility returns
                // to whatever local value, binding or style supplies it.
                HorizontalCorners.ForEach(x => x.InvalidateProperty(VisibilityProperty));
            }
            if (SizeTarget.ActualHeight < targetHeight[0])
            {
                y = targetHeight[0] / 3;
                VerticalCorners.ForEach(x => x.SetCurrentValue(VisibilityProperty, Visibility.Collapsed));
            }
            else if (SizeTarget.ActualHeight < targetHeight[1])
            {
                VerticalCorners.ForEach(x => x.SetCurrentValue(VisibilityProperty, Visibility.Collapsed));
            }
            else
            {
                VerticalCorners.ForEach(x => x.InvalidateProperty(VisibilityProperty));
            }
            // x and y stay 0 unless the size is under one corner, so this also resets the margin
            // once the target grows again.
            TargetPanel.Margin = new Thickness(-x, -y, -x, -y);
        }
    }
}
