// Stand-in for Sytazo.Paint.Framework.Elements.IGroupElement (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework.Elements
{
    public interface IGroupElement
    {
    }
}
