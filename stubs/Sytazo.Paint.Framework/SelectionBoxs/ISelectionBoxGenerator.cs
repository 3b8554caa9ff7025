// Stand-in for Sytazo.Paint.Framework.SelectionBoxs.ISelectionBoxGenerator (the maker's whiteboard framework).
using System.Collections.Generic;

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    public interface ISelectionBoxGenerator
    {
        void GenerateSelectionBox(Slide slide, IList<Element> elementsToSelect);

        void DegenerateSelectionBox(Slide slide, IList<Element> elementsToUnselect);
    }
}
