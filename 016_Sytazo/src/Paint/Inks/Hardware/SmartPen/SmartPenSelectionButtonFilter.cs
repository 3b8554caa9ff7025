using System.Windows.Input;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks.Hardware.SmartPen
{
    /// <summary>
    /// 按住智能笔的笔杆按键书写时切到选择
    /// </summary>
    public class SmartPenSelectionButtonFilter : Filter
    {
        /// <summary>
        /// 按键按下时使用的模式，未设置则不切换
        /// </summary>
        public Mode SelectionMode { get; set; }

        protected override Mode GetTargetMode() => SelectionMode;

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (IsEnabled && ActiveTargetMode == null && e.OriginEventArgs is StylusEventArgs stylus
                && stylus.StylusDevice.StylusButtons.Count > 1
                && stylus.StylusDevice.StylusButtons[1].StylusButtonState == StylusButtonState.Down)
            {
                ActivateTargetMode();
            }
        }

        protected override void OnDeviceUp(ModeInputEventArgs e)
        {
            if (ActiveTargetMode != null)
            {
                DeactivateTargetMode();
            }
        }
    }
}
