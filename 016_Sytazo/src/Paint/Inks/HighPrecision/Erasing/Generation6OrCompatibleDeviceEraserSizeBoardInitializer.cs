/*
 * Makes the eraser size and the eraser gesture follow the contact width and height reported with
 * stylus input. The size algorithm maps the first stylus point's raw width and height onto the
 * current slide's monitor pixels and forces a 1.5 height-to-width ratio. It then clamps the result
 * between a minimum taken from the default eraser size and a maximum taken from the settings or
 * the screen. The gesture test accepts input only when both dimensions are reported in centimeters
 * and each reaches 5.0 after division by the property resolution.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// <para>6代笔，和用了新驱动6代笔下标橡皮大小、手势、墨迹的逻辑。</para>
    /// <para>旧版驱动下的行为完全不变。</para>
    /// </summary>
    public class Generation6OrCompatibleDeviceEraserSizeBoardInitializer : IPaintBoardInitializer
    {
        public void Initialize(Board board)
        {
            var eraserGestureSettings = board.GetSettings<EraserGestureSettings>();

            eraserGestureSettings.GetEraserSizeAlgorithm =
                (DeviceInputEventArgs arg, Mode mode) =>
                {
                    // Both casts require the mode to be an InputProcessor whose CurrentSlide is a
                    // Visual.
                    var slideSize =
                        ((Visual)((InputProcessor)mode).CurrentSlide).GetMonitor().PixelBounds.Size;
                    var scalingToDevice =
                        ((Visual)((InputProcessor)mode).CurrentSlide).GetScalingRatioToDevice();

                    // Only the first point of the input decides the size. If that point lacks
                    // either the Width or the Height property, the default size is returned.
                    var stylusPoint = arg.GetStylusPoints().First();
                    if (stylusPoint.HasProperty(StylusPointProperties.Width) &&
                        stylusPoint.HasProperty(StylusPointProperties.Height))
                    {
                        var widthDescription =
                            stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Width);
                        // The raw value is scaled so that the property's Maximum maps to the
                        // monitor's pixel width, then divided by the device scaling ratio. For
                        // example, a raw 100 with maximum 1000 on a 1920-pixel monitor at ratio
                        // 1.5 gives 100 × 1920 / 1000 / 1.5 = 128.
                        var widthInMilimeters = stylusPoint.GetPropertyValue(StylusPointProperties.Width)
                                                * slideSize.Width / widthDescription.Maximum
                                                / scalingToDevice.Width;
                        var heightDescription =
                            stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Height);
                        var heightInMilimeters = stylusPoint.GetPropertyValue(StylusPointProperties.Height)
                                                 * slideSize.Height / heightDescription.Maximum
                                                 / scalingToDevice.Height;

                        var (x, y) = (widthInMilimeters, heightInMilimeters);
                        // The shorter side grows so that height is always 1.5 times width: 40 by
                        // 50 becomes 40 by 60, while 40 by 90 becomes 60 by 90.
                        if (y < 1.5 * x)
                        {
                            y = 1.5 * x;
                        }
                        else
                        {
                            x = y / 1.5;
                        }

                        var minSize = new Size(
                            EraserSettings.DefaultEraserSize.Width / board.ContentScaleX,
                            EraserSettings.DefaultEraserSize.Height / board.ContentScaleY
                        );
                        // Only the width is tested. A narrow contact returns the whole minimum
                        // size, which is the default eraser size divided by the board's content
                        // scale on each axis.
                        if (x < minSize.Width)
                        {
                            return minSize;
                        }

                        // With no configured maximum, the limit is the monitor size divided by the
                        // device scaling ratio, multiplied by a ratio of 1.
                        var maxEraserSize = eraserGestureSettings.MaxEraserSize;
                        if (maxEraserSize == null)
                        {
                            // 最大橡皮大小不超过屏幕长宽
                            const double clampRatio = 1; // 椭圆范围1：1包裹住半透明橡皮就OK，现在橡皮发卡外的部分也是半透明的，很怪异。
                            
                            var maxWidth  = slideSize.Width / scalingToDevice.Width * clampRatio;
                            var maxHeight = slideSize.Height / scalingToDevice.Height * clampRatio;

                            maxEraserSize = new Size(maxWidth, maxHeight);
                        }

                        // Each clamp scales the other side by the same factor, so the 1.5 ratio
                        // holds. With a 1280 by 720 limit, 1000 by 1500 is cut by height to 480 by
                        // 720.
                        if (x > maxEraserSize.Value.Width)
                        {
                            y = y * maxEraserSize.Value.Width / x;
                            x = maxEraserSize.Value.Width;
                        }

                        if (y > maxEraserSize.Value.Height)
                        {
                            x = x * maxEraserSize.Value.Height / y;
                            y = maxEraserSize.Value.Height;
                        }

                        return new Size(x, y);
                    }

                    return EraserSettings.DefaultEraserSize;
                };

            eraserGestureSettings.OnIsEraserGestureByInputArgs =
                (DeviceInputEventArgs arg, Slide _) =>
                {
                    var stylusPoint = arg.GetStylusPoints().First();
                    if (stylusPoint.HasProperty(StylusPointProperties.Width) &&
                        stylusPoint.HasProperty(StylusPointProperties.Height))
                    {
                        var widthDescription =
                            stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Width);
                        var heightDescription =
                            stylusPoint.Description.GetPropertyInfo(StylusPointProperties.Height);

                        // Any other unit falls through to false, so such devices never trigger the
                        // gesture here.
                        if (widthDescription.Unit == StylusPointPropertyUnit.Centimeters
                            && heightDescription.Unit == StylusPointPropertyUnit.Centimeters)
                        {
                            var widthInMilimeters = stylusPoint.GetPropertyValue(StylusPointProperties.Width)
                                                    / widthDescription.Resolution;
                            var heightInMilimeters = stylusPoint.GetPropertyValue(StylusPointProperties.Height)
                                                     / heightDescription.Resolution;

                            // Both quotients must reach 5.0; a contact of 6 by 4 is not treated as
                            // an eraser.
                            return widthInMilimeters >= 5.0 && heightInMilimeters >= 5.0;
                        }
                    }

                    return false;
                };
        }
    }
}
