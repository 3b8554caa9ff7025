/*
 * Lets the user drag the selection box to move the selected content on the current slide, and
 * switches the element's cursor between draggable and dragging states. When a drag starts, the
 * slide's transformer is fetched and a transform is opened. Each drag delta passes the event's
 * offset to that transformer. Completion ends the transform with false and cancellation with true.
 * The transformer field is set only between drag start and drag end or cancel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 选择框平移行为。
    /// </summary>
    internal class SelectionBoxTranslateAction : SelectionBoxAction
    {
        private Transformer _transformer;
        private bool _isCursorEnabled;

        internal SelectionBoxTranslateAction()
        {
            Starting += OnStarting;
            Completed += OnCompleted;

            DragStarted += OnDragStarted;
            DragDelta += OnDragDelta;
            DragCompleted += OnDragCompleted;

            Canceled += OnCanceled;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.MouseEnter += OnMouseEnter;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Loaded -= OnLoaded;
            // Cursor switching stays enabled only if the element still had the default Cursor
            // value when it loaded, so a cursor set explicitly on the element is never
            // overwritten.
            _isCursorEnabled = AssociatedObject.GetValue(FrameworkElement.CursorProperty) == FrameworkElement.CursorProperty.DefaultMetadata.DefaultValue;
        }

        private void OnMouseEnter(object sender, MouseEventArgs mouseEventArgs)
        {
            // The handler removes itself, so only the first mouse entry applies the draggable
            // cursor; later switches come from the Starting and Completed handlers.
            AssociatedObject.MouseEnter -= OnMouseEnter;
            SetCursor(s => s.Board.GetSettings<CursorBoardSettings>().DragableCursor);
        }

        private void OnStarting(object sender, EventArgs eventArgs)
        {
            SetCursor(s => s.Board.GetSettings<CursorBoardSettings>().DraggingCursor);
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            SetCursor(s => s.Board.GetSettings<CursorBoardSettings>().DragableCursor);
        }

        private void OnDragStarted(object sender, DeviceInputDragEventArgs e)
        {
            _transformer = Transformer.GetTransformer(CurrentSlide);
            _transformer.StartTransform(this.SelectionOperator, TransformBehavior.Smallest, TransformStepKind.Block, newHistoryUnit: false);

            // On touch input, a board menu action attached to the same element is cancelled once
            // dragging begins; without one, nothing happens.
            if (e.Type == DeviceType.Touch)
            {
                BoardMenuAction boardMenu = AssociatedObject.GetDeviceActions().OfType<BoardMenuAction>().FirstOrDefault();
                boardMenu?.Cancel();
            }
        }

        private void OnDragDelta(object sender, DeviceInputDragEventArgs e)
        {
            _transformer.PerformTransform(e.OffsetToOrigin);
        }

        private void OnDragCompleted(object sender, DeviceInputDragEventArgs e)
        {
            _transformer.CompleteTransform(false);
            _transformer = null;
        }

        private void OnCanceled(object sender, EventArgs e)
        {
            // The null check covers a cancel that arrives before any drag has started, when there
            // is no open transform to end.
            _transformer?.CompleteTransform(true);
            _transformer = null;
        }

        private void SetCursor([NotNull]Func<BoardSettingsProvider, Cursor> getCursor)
        {
            if (getCursor is null)
            {
                throw new ArgumentNullException(nameof(getCursor));
            }

            // Cursor changes are skipped while a stylus device is current, or when switching was
            // disabled at load.
            if (!_isCursorEnabled || Stylus.CurrentStylusDevice != null)
            {
                return;
            }

            BoardSettingsProvider settings = CurrentSlide.Settings();
            // If the slide provides no settings, the cursor is left as it is.
            if (settings != null)
            {
                AssociatedObject.SetValue(FrameworkElement.CursorProperty, getCursor(settings));
            }
        }
    }
}
