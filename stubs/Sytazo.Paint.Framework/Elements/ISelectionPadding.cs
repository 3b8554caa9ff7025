// Stand-in for Sytazo.Paint.Framework.Elements.ISelectionPadding (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework.Elements
{
    public interface ISelectionPadding
    {
    }
}
