/*
 * Attaches to a host element and opens a board context menu either when a touch visualizer reports
 * WaitEnough or on a right-button release from a mouse or pen. TouchDown replaces any running
 * BoardMenuTouchVisualizer and shows it at the touch point in the container's coordinates. On
 * WaitEnough, stylus capture is released, the visualizer is closed and ShowMenu runs. ShowMenu
 * asks the host's BoardContextMenuProvider for a menu built from the selection of the nearest
 * enclosing ISelectionBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.SelectionBoxs;
using Sytazo.Windows.Input;

namespace Sytazo.Paint.Features.Transformation
{
    public sealed class BoardMenuAction : DeviceAction
    {
        private BoardMenuTouchVisualizer _touchVisualizer;

        private UIElement Host => (UIElement)this.AssociatedObject;

        /// <summary>
        /// This is Container when set, otherwise the content of the window hosting Host; when
        /// neither exists, a touch shows no visualizer.
        /// </summary>
        private UIElement ActualContainer => this.Container ?? (UIElement)Window.GetWindow(this.Host)?.Content;

        public UIElement Container { get; set; }

        protected override void OnAttached()
        {
            this.Host.TouchDown += OnTouchDown;
            this.Host.TouchMove += OnTouchMove;
            this.Host.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
        }

        protected override void OnDetaching()
        {
            this.Host.TouchDown -= OnTouchDown;
            this.Host.TouchMove -= OnTouchMove;
            this.Host.PreviewMouseRightButtonUp -= OnPreviewMouseRightButtonUp;
        }

        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            // Closing the visualizer left by an earlier touch keeps only one alive at a time.
            this._touchVisualizer?.Close();
            this._touchVisualizer = new BoardMenuTouchVisualizer { WaitEnough = this.OnWaitEnough };

            var actualContainer = this.ActualContainer;

            if (actualContainer != null)
            {
                // The touch point is taken relative to Host and translated into the container's
                // coordinates, which ShowAndWait expects.
                this._touchVisualizer.ShowAndWait(actualContainer, this.Host.TranslatePoint(e.GetTouchPoint(this.Host).Position, actualContainer));
            }
        }

        private void OnTouchMove(object sender, TouchEventArgs e)
        {
        }

        private void OnWaitEnough()
        {
            // Stylus capture is released later from the dispatcher queue, not inside this
            // callback.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                System.Windows.Input.Stylus.Capture(null);
            }));

            this._touchVisualizer.Close();
            this._touchVisualizer = null;
            this.ShowMenu();
        }

        internal void Cancel()
        {
            this._touchVisualizer?.Close();
            this._touchVisualizer = null;
        }

        private void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the menu for a plain mouse, which has no StylusDevice, or for a pen; mouse
            // events promoted from touch are skipped because touch uses the visualizer path.
            if (e.StylusDevice == null || e.StylusDevice.TabletDevice.Type == TabletDeviceType.Stylus)
            {
                this.ShowMenu();
            }
        }

        private void ShowMenu()
        {
            // With no selection box above Host, an empty array is passed; with no provider
            // attached to Host, menu is null and nothing opens.
            ContextMenu menu = BoardContextMenuProvider
                .GetContextMenuProvider(this.Host)?.GetContextMenu(FindSelectionBox(this.AssociatedObject)?.SelectedElements
                                                                   ?? new Element [0]);

            if (menu == null) return;

            // IsOpen is set through BeginInvoke, so the menu opens after the current input handler
            // has returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                menu.IsOpen = true;
            }));
        }

        /// <summary>
        /// The walk starts at the parent, so element itself is never returned even if it is an
        /// ISelectionBox; null comes back once the visual root is passed.
        /// </summary>
        [Pure]
        [CanBeNull]
        private static ISelectionBox FindSelectionBox([NotNull] DependencyObject element)
        {
            DependencyObject parent;
            while (element != null)
            {
                parent = VisualTreeHelper.GetParent(element);
                if (parent is ISelectionBox selectionBox)
                {
                    return selectionBox;
                }
                element = parent;
            }
            return null;
        }
    }
}
