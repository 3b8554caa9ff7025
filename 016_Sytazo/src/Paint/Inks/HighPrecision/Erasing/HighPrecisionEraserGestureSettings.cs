using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 高精擦（大面积触摸即高精橡皮）的设置
    /// </summary>
    public class HighPrecisionEraserGestureSettings : BoardSettings
    {
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 设置后由它决定此时能否擦除
        /// </summary>
        public Func<bool>? OnCanErase { get; set; }

        /// <summary>
        /// 设置后由它创建擦除模式
        /// </summary>
        public Func<Mode>? EraserModeCreator { get; set; }

        /// <summary>
        /// 设置后由它判断输入是否为擦除手势；未设置时按手掌擦判断
        /// </summary>
        public Func<ModeInputEventArgs, bool>? OnIsEraserGesture { get; set; }

        public bool IsEraserGesture(ModeInputEventArgs e)
        {
            if (OnIsEraserGesture != null)
            {
                return OnIsEraserGesture(e);
            }

            return e.Type == DeviceType.Touch && e.Slide is { } slide && EraserGestureHelper.IsEraserGesture(e, slide);
        }
    }
}
