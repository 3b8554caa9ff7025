// Stand-in for Sytazo.Paint.Framework.SelectionBoxs.ISelectionBox (the maker's whiteboard framework).
using System.Collections.Generic;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface ISelectionBox
    {
        IList<Element> SelectedElements { get; set; }
    }
}
