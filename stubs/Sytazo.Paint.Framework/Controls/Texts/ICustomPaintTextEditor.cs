// Stand-in for Sytazo.Paint.Framework.Controls.Texts.ICustomPaintTextEditor (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework.Controls.Texts
{
    public interface ICustomPaintTextEditor
    {
    }
}
