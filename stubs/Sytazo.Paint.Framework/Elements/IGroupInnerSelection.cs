// Stand-in for Sytazo.Paint.Framework.Elements.IGroupInnerSelection (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework.Elements
{
    public interface IGroupInnerSelection
    {
    }
}
