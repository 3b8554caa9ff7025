/*
 * Decides when and which context menu opens on the current slide. For mouse input, a right click
 * on empty board opens the board menu, and a right click on a selected element (or inside a
 * selected element's bounds) opens the element menu. A right drag picks one of the two menus from
 * the selection once the drag ends. For touch, input start shows a press-and-hold visualizer whose
 * wait callback selects and opens a menu, while a click or drag closes it. A menu found on the
 * control under the pointer is stored in shared state and preferred over the provider's menus, and
 * every menu is opened through the dispatcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Features;
using Sytazo.Paint.Features.Transformation;
using Sytazo.Paint.Framework;
using Sytazo.Windows.Input;
using FrameworkElement = System.Windows.FrameworkElement;
using MouseButton = System.Windows.Input.MouseButton;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

namespace Sytazo.Paint
{
    public sealed class BoardContextMenuFilter : Filter
    {
        /// <summary>
        /// Created on the first touch and then reused; its WaitEnough callback is replaced on each
        /// touch start.
        /// </summary>
        private BoardMenuTouchVisualizer _touchVisualizer;
        /// <summary>
        /// Element under the touch at input start; null means the touch began on empty board.
        /// </summary>
        private Element _touchHitElement;
        /// <summary>
        /// ContextMenu found on the control under the pointer. It is set on each press or touch
        /// start and cleared on switch-off, and ShowElementMenu also fills it from the selection
        /// when it is null.
        /// </summary>
        private ContextMenu _specialContextMenu;

        protected override void OnSwitchOn()
        {
            CurrentSlide.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnSwitchOff()
        {
            CurrentSlide.PreviewMouseDown -= OnPreviewMouseDown;

            _specialContextMenu = null;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Recomputed on every mouse press, so a menu from an earlier press does not outlive
            // the next one; null when no ancestor up to the element carries a menu.
            _specialContextMenu = FindContextMenu(e.OriginalSource);
        }

        protected override void OnInputStarting(ModeInputEventArgs e)
        {
            // Only touch needs the press-and-hold visualizer; mouse menus come from the right
            // button instead.
            if (e.Type != DeviceType.Touch)
            {
                return;
            }

            _touchHitElement = e.Element;
            _touchVisualizer = _touchVisualizer ?? new BoardMenuTouchVisualizer();
            // The callback is fixed here: empty board leads to the board menu, a hit element to
            // the element menu. The cast gives the conditional expression a delegate type.
            _touchVisualizer.WaitEnough = _touchHitElement == null ? (Action) OnWaitEnoughForBoardMenu : OnWaitEnoughForElementMenu;
            _touchVisualizer.ShowAndWait(CurrentSlide, e.Position);

            // WPF 前端控件不支持 Touching 事件，因此使用判断的方式获取 Slide 上的 ContextMenu。
            _specialContextMenu = FindContextMenu(e.OriginEventArgs?.OriginalSource);
        }

        protected override void OnElementClicked(ModeInputEventArgs e)
        {
            // True when the click point lies inside the bounds of any selected element, so a right
            // click over a selection opens the element menu even if e.Element itself is not
            // selected.
            var wasSelected = false;
            var selectedElements = CurrentSlide.GetSelectedElements();

            if (selectedElements != null && selectedElements.Count > 0)
                wasSelected = selectedElements.Any(element => element.Bounds.Contains(e.Position));

            // A touch click ends the hold, so the visualizer is closed; touch menus open only from
            // the wait callbacks.
            if (e.Type == DeviceType.Touch)
            {
                _touchVisualizer.Close();
                return;
            }

            if (e.Button != DeviceButton.Right)
            {
                return;
            }

            // Empty board opens the board menu; an unselected element outside every selected bound
            // gets no menu.
            if (e.Element == null)
            {
                ShowBoardMenu();
            }
            else if (e.Element.GetIsSelected() || wasSelected)
            {
                ShowElementMenu();
            }
        }

        protected override void OnElementDragStarted(ModeInputDragEventArgs e)
        {
            // A touch drag is not a hold, so the visualizer closes without a menu.
            if (e.Type == DeviceType.Touch)
            {
                _touchVisualizer.Close();
            }
        }

        protected override void OnElementDragCompleted(ModeInputDragEventArgs e)
        {
            // OnElementClicked 时并不知道自己是 Element 还是 Board 行为，因此在拖动结束时尝试打开菜单
            // 因为在 DragCompleted 时，但 Mouse 可能还未释放，因此使用 Post 异步更新菜单。

            if (e.Button != DeviceButton.Right)
            {
                return;
            }

            Dispatcher.CurrentDispatcher.InvokeAsync(() =>
            {
                // The selection is read when the posted action runs, after the drag has updated
                // it.
                if (e.Slide.GetSelectedElements().Any())
                {
                    ShowElementMenu();
                }
                else
                {
                    ShowBoardMenu();
                }
            });
        }

        private void OnWaitEnoughForBoardMenu()
        {
            // Releases any stylus capture before the menu opens.
            Stylus.Capture(null);

            CurrentSlide.ClearAndSelect();
            _touchVisualizer.Close();
            ShowBoardMenu();
        }

        private void OnWaitEnoughForElementMenu()
        {
            Stylus.Capture(null);

            // With Shift or Ctrl the held element joins the selection. Otherwise an unselected
            // element replaces the selection, and an already selected one keeps the current
            // multi-selection.
            if (_touchHitElement != null)
            {
                if (InputProcessor.WithShift || InputProcessor.WithCtrl)
                {
                    // 如果是前端添加的临时选择，那么经过准备满足后，即被认为是 Selection 的开始，不再是临时的了。
                    CurrentSlide.AppendSelect(_touchHitElement);
                }
                else if (!_touchHitElement.GetIsSelected())
                {
                    // 避免清空其他元素
                    CurrentSlide.ClearAndSelect(_touchHitElement);
                }
            }

            _touchVisualizer.Close();
            ShowElementMenu();
        }

        /// <summary>
        /// Opens nothing when the slide is locked or when the provider is missing or returns no
        /// menu.
        /// </summary>
        private void ShowBoardMenu()
        {
            // 如果页面被锁定，不显示菜单
            if (CurrentSlide.GetIsSlideLock())
            {
                return;
            }

            var menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu();
            if (menu == null)
            {
                return;
            }

            // 异步打开菜单可避免
            // 在一条 Stroke 上右键时，直接打开菜单，导致收笔动作发生在菜单打开之后，产生其他错误
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => menu.IsOpen = true));
        }

        private void ShowElementMenu()
        {
            ContextMenu menu;

            // Lookup order: the menu from the input source, then the first selected element's own
            // menu, then the provider's menu for the selection, then the provider's board menu.
            // The value found here is kept until the next press or switch-off.
            if (_specialContextMenu == null)
            {
                // 当 OnPreviewMouseDown 未找到可能存在的特殊菜单时，尝试通过遍历选择的元素，直到找到有菜单才返回 selectionMenu。
                _specialContextMenu = EnsureSpecialContextMenu();
            }

            if (_specialContextMenu != null)
            {
                menu = _specialContextMenu;
            }
            else if (CurrentSlide.GetSelectedElements().Any())
            {
                menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu(CurrentSlide.GetSelectedElements());
            }
            else
            {
                menu = CurrentSlide.GetBoardContextMenuProvider()?.GetContextMenu();
            }

            if (menu == null)
            {
                return;
            }

            // 异步打开菜单可避免
            // 在一条 Stroke 上右键时，直接打开菜单，导致收笔动作发生在菜单打开之后，产生其他错误
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => menu.IsOpen = true));
        }

        /// <summary>
        /// Returns the ContextMenu of the first selected element in enumeration order that has one;
        /// null when the selection is null or no element has a menu.
        /// </summary>
        private ContextMenu EnsureSpecialContextMenu()
        {
            var selectedElements = CurrentSlide.GetSelectedElements();
            if (selectedElements == null)
            {
                return null;
            }

            foreach (var element in selectedElements)
            {
                var validContextMenu = element.ContextMenu;
                if (validContextMenu != null)
                {
                    return validContextMenu;
                }
            }

            return null;
        }

        [CanBeNull]
        private ContextMenu FindContextMenu([CanBeNull] object originalSource)
        {
            // Walks up the logical Parent chain until a control with a ContextMenu, an Element, or
            // a parent that is not a FrameworkElement. Stopping at an Element returns that
            // element's own menu, possibly null, so menus on containers above an element are never
            // picked.
            var source = originalSource as FrameworkElement;
            while (source != null && source.ContextMenu == null && !(source is Element))
            {
                source = source.Parent as FrameworkElement;
            }

            return source?.ContextMenu;
        }
    }
}
