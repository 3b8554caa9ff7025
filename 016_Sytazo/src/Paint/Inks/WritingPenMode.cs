/*
 * Abstract base for pen modes, built on Mode and IPenMode.
 */
using System.Windows;
using System.Windows.Input.StylusPlugIns;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public abstract class WritingPenMode : Mode, IPenMode
    {
        /// <summary>
        /// By default pen modes turn off element interaction and hide the touch cursor; subclasses
        /// can pass their own settings instead.
        /// </summary>
        protected WritingPenMode() : base(new ModeSettings()
        {
            IsElementInteractionEnabled = false,
            IsTouchCursorVisible = false
        })
        {
        }

        protected WritingPenMode(ModeSettings modeSettings) : base(modeSettings)
        {
        }

    }
}
