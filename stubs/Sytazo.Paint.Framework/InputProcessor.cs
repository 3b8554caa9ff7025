// Stand-in for Sytazo.Paint.Framework.InputProcessor (the maker's whiteboard framework).
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// State of the modifier keys during board input.
    /// </summary>
    public abstract class InputProcessor : Mode
    {
        public static bool WithShift => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

        public static bool WithCtrl => (Keyboard.Modifiers & ModifierKeys.Control) != 0;
    }
}
