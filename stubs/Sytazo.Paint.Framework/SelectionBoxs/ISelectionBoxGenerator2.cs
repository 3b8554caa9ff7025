// Stand-in for Sytazo.Paint.Framework.SelectionBoxs.ISelectionBoxGenerator2 (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.SelectionBoxs
{
    /// <summary>
    /// Generator of the boxes of single elements inside a group.
    /// </summary>
    public interface ISelectionBoxGenerator2
    {
        ISelectionBox GenerateSelectionBox(Element element);

        void HideSelectionBox(Element element);

        void ShowSelectionBox(Element element);
    }
}
