/*
 * Mode operation for dragging elements on the current slide with non-touch input. Taps go to an
 * inner SelectionForElementModeOperation, and drags either move the pressed element or add
 * clonable counterparts to the slide and drag those instead. OnSwitchOn must run before any drag,
 * because it fetches the slide's Transformer and switches on the inner operation; OnSwitchOff
 * undoes both. OnDragStarted opens an undo/redo transaction that OnDragCompleted commits or rolls
 * back and OnDragCanceled rolls back. _draggingElements holds any added copies between those
 * calls, and every drag callback returns early for a null element or when ShouldHandle rejects it.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Linq;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Documents;
using Sytazo.Paint.Features.Actions;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Framework.Settings;
using System.Collections.Generic;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features
{
    public class DisplayDragElementModeOperation : IModePrepareOperation, IModeTapOperation, IModeDragOperation
    {
        /// <summary>
        /// When true, starting a clone drag from the selection clears the slide's selection after
        /// the copies are made.
        /// </summary>
        private readonly bool _autoUnselect;

        public DisplayDragElementModeOperation()
        {
            _autoUnselect = false;
        }

        public DisplayDragElementModeOperation(bool autoUnselect)
        {
            _autoUnselect = autoUnselect;
        }

        public Slide CurrentSlide { get; set; }

        private readonly SelectionForElementModeOperation _selectedOperation = new SelectionForElementModeOperation();
        private Transformer _transformer;
        private IUndoRedoTransaction _undoRedoTransaction;
        /// <summary>
        /// Copies added by the current drag; null when the drag moves the original element or no
        /// drag is in progress.
        /// </summary>
        private Element[] _draggingElements;

        public void OnSwitchOn()
        {
            _transformer = Transformer.GetTransformer(CurrentSlide);

            _selectedOperation.CurrentSlide = CurrentSlide;
            _selectedOperation.OnSwitchOn();
        }

        public void OnSwitchOff()
        {
            _selectedOperation.OnSwitchOff();
            _selectedOperation.CurrentSlide = null;
            _transformer = null;
        }

        public void OnTap(ModeInputEventArgs e)
        {
            _selectedOperation.OnTap(e);
        }

        public void OnDragStarted(ModeInputDragEventArgs e)
        {
            if (e.Element == null) return;
            if (!ShouldHandle(e.Element, e.Type)) return;

            var provider = Board.GetUndoRedoProvider(CurrentSlide);
            // The transaction stays open for the whole drag and is closed by OnDragCompleted or
            // OnDragCanceled.
            _undoRedoTransaction = provider.BeginTransaction();

            var isSelected = e.Element.GetIsSelected();
            var selectedElements = CurrentSlide.GetSelectedElements();

            Element[] counterpartElements;

            // The clone path is taken when the pressed element is unselected and clonable, or when
            // it is selected and every selected element is clonable. With selection {A, B} and B
            // not clonable, pressing A falls to the else branch, which moves A alone.
            if (!isSelected && e.Element.GetCanClone() || selectedElements.Contains(e.Element) && selectedElements.All(x => x.GetCanClone()))
            {
                if (isSelected)
                {
                    // Copies are taken from the whole selection, using final state, so every
                    // selected element is duplicated and not only the pressed one.
                    counterpartElements = CurrentSlide.GetSelectedElements().Select(x => x.GetCounterpart(true)).ToArray();
                    if (_autoUnselect)
                        CurrentSlide.Unselect();
                }
                else
                {
                    counterpartElements = new[] {e.Element.GetCounterpart(true)};
                }

                CurrentSlide.Add(counterpartElements);
                // The transform runs on the copies, so the originals stay where they were.
                _transformer.StartTransform(counterpartElements, TransformBehavior.Offsetable, TransformStepKind.None);

                // Recording the addition inside the open transaction ties the new copies to the
                // same undo step as the drag.
                provider.Insert(new AddElementsOperation(CurrentSlide, counterpartElements));

                _draggingElements = counterpartElements;
            }
            else
            {
                var permittedTransforms = e.Element.GetPermittedTransform();
                // Without the Move flag, no transform is started for the original element.
                if (permittedTransforms.HasFlag(PermittedTransforms.Move))
                {
                    _transformer.StartTransform(e.Element, TransformBehavior.Offsetable, TransformStepKind.None);
                }
            }
        }

        public void OnDragDelta(ModeInputDragEventArgs e)
        {
            if (e.Element == null) return;
            if (!ShouldHandle(e.Element, e.Type)) return;

            _transformer.PerformTransform(e.OffsetToOrigin);
        }

        public void OnDragCompleted(ModeInputDragEventArgs e)
        {
            if (e.Element == null) return;
            if (!ShouldHandle(e.Element, e.Type)) return;

            _transformer.CompleteTransform(e.VirtualType == VirtualDeviceType.Touch);
            // For a touch virtual device the transaction is rolled back and any added copies are
            // removed from the slide; any other device commits the drag.
            if (e.VirtualType == VirtualDeviceType.Touch)
            {
                _undoRedoTransaction.Rollback();

                if (_draggingElements?.Any() == true)
                    CurrentSlide.Remove(_draggingElements);
            }
            else
            {
                _undoRedoTransaction.Commit();
            }

            // Cleared so the next drag does not remove copies from this one.
            _draggingElements = null;
        }

        public void OnDragCanceled(ModeInputDragEventArgs e)
        {
            if (e.Element == null) return;
            if (!ShouldHandle(e.Element, e.Type)) return;

            // Cancel uses the rollback path for every device type.
            _transformer.CompleteTransform(true);
            _undoRedoTransaction.Rollback();

            if (_draggingElements?.Any() == true)
                CurrentSlide.Remove(_draggingElements);

            _draggingElements = null;
        }

        /// <summary>
        /// Checks run in order: Touch is rejected first; a clonable element is accepted even when
        /// locked; a locked element that is not clonable is rejected; anything else is accepted.
        /// </summary>
        private static bool ShouldHandle([NotNull] Element element, DeviceType type)
        {
            if (type == DeviceType.Touch)
                return false;
            if (element.GetCanClone())
                return true;
            if (element.GetIsLocked())
                return false;

            var board = Slide.GetSlide(element)?.Parent as Board;
            var settings = board?.GetSettings<ManipulationGestureSettings>();
            var isTouchSupported = settings != null;
            if (type == DeviceType.Touch && isTouchSupported)
                return false;

            return true;
        }
    }
}
