// Stand-in for Sytazo.Paint.Framework.IElementSaveInfoFilter (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    public interface IElementSaveInfoFilter
    {
    }
}
