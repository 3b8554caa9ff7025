/*
 * Undoable scattering of a group element on a slide. Redo asks the group to delete the recorded
 * elements from the slide. Undo removes the recorded target element, puts the group back and
 * restores the group's saved state. GroupElementScatterInfo carries the data that both directions
 * need.
 */
using Sytazo.Paint.Features.Storage.SaveInfo;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features.Elements
{
    public class GroupElementScatterOperation : ElementOperationBase
    {
        private readonly GroupElementScatterInfo _groupElementScatterInfo;
        private readonly Slide _slide;
        private readonly GroupElement _groupElement;

        public GroupElementScatterOperation(Slide slide, GroupElement groupElement, GroupElementScatterInfo groupElementScatterInfo)
            : base(slide.Id)
        {
            _groupElementScatterInfo = groupElementScatterInfo;
            _slide = slide;
            _groupElement = groupElement;
        }

        protected override void OnRedo()
        {
            _groupElement.DeleteElementsFromSlide(_slide, _groupElementScatterInfo.DeleteElements);
        }

        protected override void OnUndo()
        {
            _slide.Remove(_groupElementScatterInfo.TargetElement);
            _slide.Add(_groupElement);
            // The group is added back to the slide before its old save info is applied.
            _groupElement.SetSaveInfo(_groupElementScatterInfo.GroupSaveInfo);
        }
    }

    public class GroupElementScatterInfo
    {

        public GroupElementScatterInfo(System.Collections.Generic.IEnumerable<Element> deleteElements, Element targetElement, GroupSaveInfo oldGroupSaveInfo)
        {
            // The sequence is stored as passed, without copying, so a lazy query is evaluated
            // again each time redo enumerates it.
            DeleteElements = deleteElements;
            TargetElement = targetElement;
            GroupSaveInfo = oldGroupSaveInfo;
        }

        public System.Collections.Generic.IEnumerable<Element> DeleteElements { get; }
        public GroupSaveInfo GroupSaveInfo { get; }
        public Element TargetElement { get; }
    }
}
