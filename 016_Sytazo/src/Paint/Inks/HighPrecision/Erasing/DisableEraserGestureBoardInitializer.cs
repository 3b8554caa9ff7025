/*
 * Turns the eraser gesture off on a board: the eraser size no longer follows the touch area, the
 * size algorithm returns EraserSettings.DefaultEraserSize whatever the input, and no input counts
 * as an eraser gesture.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    public class DisableEraserGestureBoardInitializer : IPaintBoardInitializer
    {
        public void Initialize(Board board)
        {
            board.GetSettings<EraserGestureSettings>().AdjustEraserSizeByTouchArea   = false;

            board.GetSettings<EraserGestureSettings>().GetEraserSizeAlgorithm =
                (DeviceInputEventArgs _, Mode _) =>
                {
                    return EraserSettings.DefaultEraserSize;
                };

            board.GetSettings<EraserGestureSettings>().OnIsEraserGestureByInputArgs =
                (DeviceInputEventArgs _, Slide _) => false;
        }
    }
}
