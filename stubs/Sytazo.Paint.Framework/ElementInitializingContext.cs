// Stand-in for Sytazo.Paint.Framework.ElementInitializingContext (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework
{
    public class ElementInitializingContext
    {
    }
}
