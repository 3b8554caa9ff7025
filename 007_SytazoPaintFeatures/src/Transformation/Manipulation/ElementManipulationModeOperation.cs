/*
 * Lets the elements on the current slide be moved, rotated and scaled while this mode is on.
 * Switching on subscribes to the slide's add and remove events and wraps each element in an
 * adapter. Each adapter is stored in a map keyed by its element, and its WPF manipulation events
 * are routed to one shared handler. Switching off unsubscribes, cancels any active manipulation
 * and unhooks every mapped element. CurrentSlide must be set before either switch call, and
 * changing slides needs an off call before the change and an on call after it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Sytazo.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <summary>
    /// 元素操作热模式。
    /// 使用此模式对元素进行移动、旋转、缩放时，不产生命令。
    /// </summary>
    /// <remarks>此模式对元素的操作是非破坏性的 - Undo/Redo 不会对其进行回滚。</remarks>
    public sealed class ElementManipulationModeOperation : IModePrepareOperation
    {
        /// <summary>
        /// 元素操作布局处理器。
        /// </summary>
        private readonly ElementManipulationHandler _handler;

        /// <summary>
        /// 元素与操作宿主之间的映射关系。
        /// </summary>
        private readonly Dictionary<object, IElementManipulationAdapter> _elementHostMapping = new Dictionary<object, IElementManipulationAdapter>();

        /// <summary>
        /// 初始化 ElementManipulationModeOperation 类的新实例。
        /// </summary>
        public ElementManipulationModeOperation()
        {
            // The handler gets a lambda rather than the slide itself, so it reads CurrentSlide
            // when it runs and sees later assignments. The lookup returns null for any element
            // that has no adapter in the map.
            _handler = new ElementManipulationHandler(() => CurrentSlide, element =>
            {
                if (_elementHostMapping.TryGetValue(element, out var value))
                {
                    return value;
                }
                return null;
            });
        }

        #region Properties

        /// <summary>
        /// 获取或设置当前幻灯片。
        /// </summary>
        public Slide CurrentSlide { get; set; }

        #endregion

        void IModePrepareOperation.OnSwitchOn()
        {
            var slide = CurrentSlide;

            // Removing before adding means a repeated switch-on still leaves exactly one
            // subscription per event, because removing a handler that is not subscribed does
            // nothing.
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;

            slide.ElementsAdded += OnElementsAdded;
            slide.ElementsRemoved += OnElementsRemoved;

            slide.Elements.ForEach(x => this.StartManipulate(x));
        }

        void IModePrepareOperation.OnSwitchOff()
        {
            var slide = CurrentSlide;

            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;

            // The active manipulation is canceled first, while every adapter is still mapped and
            // wired to the handler.
            _handler.OnManipulationCanceled();
            slide.Elements.ForEach(x => this.StopManipulate(x));
        }

        private void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x => this.StartManipulate(x));
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x => this.StopManipulate(x));
        }

        /// <summary>
        /// The map key is sender, or the element itself when sender is null. An Element gets a new
        /// adapter for the current slide, and an element that already implements the adapter
        /// interface is used directly. Any other type throws.
        /// </summary>
        private void StartManipulate(UIElement element, object sender = null)
        {
            IElementManipulationAdapter adapter;
            if (element is Element)
            {
                adapter = new ElementManipulationAdapter(CurrentSlide, (Element)element);
            }
            else if (element is IElementManipulationAdapter)
            {
                adapter = (IElementManipulationAdapter)element;
            }
            else
            {
                throw new NotSupportedException("暂仅支持对 Element（和 SelectionBox）进行操作抽象。");
            }

            sender = sender ?? element;
            // The indexer replaces any adapter already stored under this key instead of throwing,
            // as Add would.
            _elementHostMapping[sender] = adapter;

            adapter.IsManipulationEnabled = true;
            adapter.ManipulationStarting += _handler.OnManipulationStarting;
            adapter.ManipulationStarted += _handler.OnManipulationStarted;
            adapter.ManipulationInertiaStarting += _handler.OnManipulationInertiaStarting;
            adapter.ManipulationBoundaryFeedback += _handler.OnManipulationBoundaryFeedback;
            adapter.ManipulationDelta += _handler.OnManipulationDelta;
            adapter.ManipulationCompleted += _handler.OnManipulationCompleted;
        }

        private void StopManipulate(UIElement element, object sender = null)
        {
            sender = sender ?? element;
            // Unknown keys return here, so stopping an element that was never started, or stopping
            // it twice, does nothing.
            if (!_elementHostMapping.ContainsKey(sender))
            {
                return;
            }

            var adapter = _elementHostMapping[sender];
            // The entry is dropped first, so the handler's lookup returns null for this element
            // from now on.
            _elementHostMapping.Remove(sender);

            adapter.IsManipulationEnabled = false;
            adapter.ManipulationStarting -= _handler.OnManipulationStarting;
            adapter.ManipulationStarted -= _handler.OnManipulationStarted;
            adapter.ManipulationInertiaStarting -= _handler.OnManipulationInertiaStarting;
            adapter.ManipulationBoundaryFeedback -= _handler.OnManipulationBoundaryFeedback;
            adapter.ManipulationDelta -= _handler.OnManipulationDelta;
            adapter.ManipulationCompleted -= _handler.OnManipulationCompleted;
        }
    }
}
