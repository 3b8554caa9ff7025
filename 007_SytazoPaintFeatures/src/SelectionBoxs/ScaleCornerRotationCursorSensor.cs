using System.ComponentModel;
using System.Windows;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 缩放角支持旋转时的光标提示：光标随角的角度（单位：度）旋转。
    /// </summary>
    [TypeConverter(typeof(ScaleCornerRotationCursorSensorConverter))]
    public class ScaleCornerRotationCursorSensor
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.RegisterAttached(
            "Angle", typeof(ScaleCornerRotationCursorSensor), typeof(ScaleCornerRotationCursorSensor),
            new PropertyMetadata(null));

        public ScaleCornerRotationCursorSensor(double angle)
        {
            Angle = angle;
        }

        public double Angle { get; }

        public static void SetAngle(DependencyObject element, ScaleCornerRotationCursorSensor value)
        {
            element.SetValue(AngleProperty, value);
        }

        public static ScaleCornerRotationCursorSensor GetAngle(DependencyObject element)
        {
            return (ScaleCornerRotationCursorSensor) element.GetValue(AngleProperty);
        }
    }
}
