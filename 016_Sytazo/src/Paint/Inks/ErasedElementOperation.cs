/*
 * Undoable record of an erase done by clipping. Redo applies each element's new clip geometry and
 * undo puts back the old one, while the elements themselves stay on the slide.
 */
#nullable enable
using System.Collections.Generic;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
namespace Sytazo.Paint.Inks
{
    /// <summary>
    /// The operation for separate operation.
    /// </summary>
    internal class ErasedElementOperation : ElementOperation
    {
        private readonly IReadOnlyList<EraseOperationInfo>? _elementsEraseOperationInfos;

        public ErasedElementOperation(Slide slide, IReadOnlyList<EraseOperationInfo> infos) : base(slide)
        {
            _elementsEraseOperationInfos = infos;
        }

        protected override void OnRedo()
        {
            // With a null list, both redo and undo do nothing.
            if (_elementsEraseOperationInfos == null)
            {
                return;
            }
            foreach (var item in _elementsEraseOperationInfos)
            {
                item.Element.ClipGeometry = item.NewGeometry;
            }
        }

        protected override void OnUndo()
        {
            if (_elementsEraseOperationInfos == null)
            {
                return;
            }
            foreach (var item in _elementsEraseOperationInfos)
            {
                item.Element.ClipGeometry = item.OldGeometry;
            }
        }
    }
}
