// Stand-in for Sytazo.Paint.Framework.SimulatedKeyboard (the maker's whiteboard framework).
using System.Windows.Input;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Keys sent to an element as if typed.
    /// </summary>
    public class SimulatedKeyboard
    {
        public void KeyDown(Key key)
        {
        }

        public void KeyUp(Key key)
        {
        }
    }
}
