/*
 * Watches pen input and switches into an eraser mode when the configured gesture test matches. It
 * switches back when that eraser reports that its erase is complete. Activation is gated by the
 * settings' OnCanErase callback, installed on switch-on, and by IsEnabled, which reads and writes
 * the attached settings directly. While the eraser is active, the slide's CanRespond input
 * property is set to false, and it is cleared again on completion.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// <see cref="HighPrecisionEraserGestureFilter"/> 可自动启动和关闭橡皮模式。
    /// </summary>
    public class HighPrecisionEraserGestureFilter : ActiveModeFilter, IAttachedSetting<HighPrecisionEraserGestureSettings>
    {
        #region 构造函数

        public HighPrecisionEraserGestureFilter()
        {
            // Every instance gets priority 100 and a 200 ms enabling duration from input start.
            SetPriority(100);

            this.EnablingDurationFromInputStarting = TimeSpan.FromMilliseconds(200);
        }

        #endregion

        #region IAttachedSetting<> 成员

        /// <summary>
        /// 附加的设置。
        /// </summary>
        public HighPrecisionEraserGestureSettings Settings => this.GetSetting<HighPrecisionEraserGestureSettings>();
        
        #endregion

        #region ActiveModeFilter overrides

        protected override void OnSwitchOn()
        {
            OnCanBeActivated = ModetoFilterCanBeActivated(() => Settings.OnCanErase);

            base.OnSwitchOn();
        }
        
        protected override void OnDeviceDown(ModeInputEventArgs e)
        {
            // The check runs on both down and move, so a stroke that starts as writing can still
            // turn into erasing partway through. The base handling runs afterwards either way.
            if (CanBeActivated() && Settings.IsEraserGesture(e))
            {
                ActivateTargetMode();
            }

            base.OnDeviceDown(e);
        }

        protected override void OnDeviceMove(ModeInputEventArgs e)
        {
            if (CanBeActivated() && Settings.IsEraserGesture(e))
            {
                ActivateTargetMode();
            }

            base.OnDeviceMove(e);
        }

        protected override void ActivateTargetMode()
        {
            // Any selection on the slide is cleared before the eraser mode starts.
            CurrentSlide?.Unselect();
            
            base.ActivateTargetMode();

            CurrentSlide?.SetValue(Sytazo.Windows.Input.DeviceInputSource.CanRespondProperty, false);

            if (ActiveModeController.ActiveMode is HighPrecisionEraserMode hpeMode)
            {
                // Removing the handler before adding it keeps a single subscription when the same
                // eraser mode is activated more than once.
                hpeMode.ErasingCompleted -= ErasingStratergyOnErasingCompleted;
                hpeMode.ErasingCompleted += ErasingStratergyOnErasingCompleted;
            }
        }

        private void ErasingStratergyOnErasingCompleted(object sender, EventArgs eventArgs)
        {
            // The CanRespond value set during activation is cleared first, and only then is the
            // eraser mode left.
            CurrentSlide?.ClearValue(Sytazo.Windows.Input.DeviceInputSource.CanRespondProperty);
            
            DeactivateTargetMode();
        }

        public override bool IsEnabled
        {
            get => Settings.IsEnabled;
            set => Settings.IsEnabled = value;
        }

        /// <summary>
        /// If a custom creator returns null, an InvalidOperationException is thrown. Without a
        /// creator, a new HighPrecisionEraserMode(null, false) is made on each call.
        /// </summary>
        protected override Mode GetTargetMode() 
            => Settings.EraserModeCreator is { } eraserModeCreator
                ? eraserModeCreator() ?? throw new InvalidOperationException("不能返回空的 ActiveMode。")
                : new HighPrecisionEraserMode(null, false);
        
        #endregion
    }
}
