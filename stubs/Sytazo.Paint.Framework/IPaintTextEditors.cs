// Stand-in for Sytazo.Paint.Framework.IPaintTextEditors (the maker's whiteboard framework).
using System.Collections.Generic;
using Sytazo.Paint.Framework.Controls.Texts;

namespace Sytazo.Paint.Framework
{
    public interface IPaintTextEditors
    {
        IReadOnlyList<PaintTextEditor> GetContainsTextEditors();
    }
}
