/*
 * Manipulable control that reports its visible bounds and accepts offset translations.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Controls
{
    public interface IScrollTranslatorControl : ISupportManipulationControl
    {
        Rect VisibleBounds { get; }

        void Translate(Vector offset);
    }
}
