// Stand-in for Sytazo.Paint.Framework.IMask (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    public interface IMask
    {
    }
}
