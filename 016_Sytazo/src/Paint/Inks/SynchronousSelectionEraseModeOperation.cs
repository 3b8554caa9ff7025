/*
 * Selection operation that does not delete at once. It publishes the ids of the tapped or
 * dragged-over inks through PointEraseEventHelper, together with a callback. When that callback
 * gets a list of ids, the matching inks from the original selection are removed on the slide's
 * dispatcher and recorded as one undo step.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Inks
{
    public sealed class SynchronousSelectionEraseModeOperation : SelectionForBoardModeOperationBase
    {
        protected override void ClearSelection()
        {
        }

        protected override void TapSelect(Element element)
        {
            // Elements that are not ink are ignored.
            if (element is not Ink ink) { return; }
            PointEraseEventHelper.OnOperationSynchronous(null, CreateSynchronousEventArgs(new List<Ink> { ink }));
        }

        protected override void DragSelect(ICollection<Element> elements)
        {
            var inks = elements.OfType<Ink>().ToList();

            // No event is raised when the selection holds no ink.
            if (!inks.Any())
            {
                return;
            }
            PointEraseEventHelper.OnOperationSynchronous(null, CreateSynchronousEventArgs(inks));
        }

        private SelectEraseOperationSynchronousEventArgs CreateSynchronousEventArgs(List<Ink> inks)
        {
            var args = new SelectEraseOperationSynchronousEventArgs()
            {
                DeletedInkIdList = inks.Select(x => x.Id).ToList(),
                LocalOperation = obj =>
                {
                    // BeginInvoke queues the work on the slide's dispatcher, so removal runs on
                    // that thread whichever thread calls back, and only after the callback
                    // returns.
                    this.CurrentSlide.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Any other argument type, including null, is ignored. Ids outside the
                        // original selection have no effect.
                        if (obj is List<string> deleteElementIDList)
                        {
                            var deletedInks = inks.Where(x => deleteElementIDList.Contains(x.Id))
                                .ToList();
                            if (deletedInks.Any())
                            {
                                CurrentSlide.Remove(deletedInks);
                                var operation = new RemoveElementsOperation(CurrentSlide, deletedInks);
                                CurrentSlide.GetUndoRedoProvider().Insert(operation);
                            }
                        }
                    }));
                }
            };
            return args;
        }
    }
}
