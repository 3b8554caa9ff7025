// Stand-in for Sytazo.Paint.Framework.SimulatedKeyboard (the maker's whiteboard framework).
using System;
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Keys sent to an element as if typed.
    /// </summary>
    public class SimulatedKeyboard
    {
        public event EventHandler<Key>? KeyPressed;

        public event EventHandler<Key>? KeyReleased;

        public void KeyDown(Key key) => KeyPressed?.Invoke(this, key);

        public void KeyUp(Key key) => KeyReleased?.Invoke(this, key);
    }
}
