using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// 手掌触摸时切到橡皮擦，抬起后切回
    /// </summary>
    public class EraserGestureFilter : Filter
    {
        private readonly EraserMode _eraserMode = new EraserMode();

        protected override Mode GetTargetMode() => _eraserMode;

        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            if (IsEnabled && ActiveTargetMode == null && EraserGestureHelper.IsEraserGesture(e, CurrentSlide))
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
