// Stand-in for Sytazo.Paint.Framework.ISelectionKeyboardSensitive (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    public interface ISelectionKeyboardSensitive
    {
    }
}
