using System;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Settings
{
    /// <summary>
    /// 手掌擦（大面积触摸即橡皮擦）的设置
    /// </summary>
    public class EraserGestureSettings : BoardSettings
    {
        /// <summary>
        /// 接触面的宽或高达到此值（WPF 单位）视为手掌
        /// </summary>
        public double MinEraserGestureSize { get; set; } = 40;

        public EraserGestureTouchInfoSource EraserGestureTouchInfoSource { get; set; } = EraserGestureTouchInfoSource.WpfTouchPointFirst;

        public bool CanUseCVTouch { get; set; }

        public bool AdjustEraserSizeByTouchArea { get; set; } = true;

        public Size? MaxEraserSize { get; set; }

        /// <summary>
        /// 设置后由它判断输入是否为手掌擦
        /// </summary>
        public Func<DeviceInputEventArgs, Slide, bool> OnIsEraserGestureByInputArgs { get; set; }

        /// <summary>
        /// 设置后由它算出橡皮大小
        /// </summary>
        public Func<DeviceInputEventArgs, Mode, Size> GetEraserSizeAlgorithm { get; set; }

        public bool IsEraserGesture(Size touchSize, EraserGestureTouchInfoSource source) =>
            Math.Max(touchSize.Width, touchSize.Height) >= MinEraserGestureSize;

        /// <summary>
        /// 橡皮相对默认大小的倍数，随接触面变大
        /// </summary>
        public double GetEraserSizeRatio(Size touchSize, EraserGestureTouchInfoSource source) =>
            AdjustEraserSizeByTouchArea ? Math.Max(1, Math.Max(touchSize.Width, touchSize.Height) / MinEraserGestureSize) : 1;
    }
}
