/*
 * While the mode is switched on, attaches the stylus down, move, up and leave events of every
 * element on the current slide to one shared handler. Elements added later are attached as they
 * arrive, and removed elements are detached. A dictionary maps each event sender to a manipulation
 * adapter. The handler reads that dictionary and the current slide through the two callbacks
 * passed to its constructor. CurrentSlide must be set before OnSwitchOn or OnSwitchOff is called,
 * because both dereference it at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Sytazo.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Transformation.Manipulation
{
    /// <inheritdoc cref="IModePrepareOperation" />
    public sealed class ElementManipulationOnStylusModeOperation : IModePrepareOperation
    {
        /// <summary>
        /// One handler instance serves all elements, so the same delegates used to subscribe can
        /// also unsubscribe.
        /// </summary>
        private readonly ElementManipulationOnStylusHandler _handler;

        /// <summary>
        /// Keyed by the event sender, which defaults to the element itself.
        /// </summary>
        private readonly Dictionary<object, IElementManipulationAdapter> _elementHostMapping =
            new Dictionary<object, IElementManipulationAdapter>();

        /// <inheritdoc />
        public ElementManipulationOnStylusModeOperation()
        {
            _handler = new ElementManipulationOnStylusHandler(
                () => CurrentSlide,
                (element) =>
                {
                    // Returns null for a sender that was never registered or has already been
                    // removed.
                    return _elementHostMapping.TryGetValue(element, out var ret) ? ret : null;
                });
        }

        /// <inheritdoc />
        public Slide CurrentSlide { get; set; }

        void IModePrepareOperation.OnSwitchOn()
        {
            var slide = CurrentSlide;
            // Unsubscribing before subscribing keeps a repeated OnSwitchOn from attaching the
            // slide events twice. Removing a delegate that was never added does nothing.
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;
            slide.ElementsAdded += OnElementsAdded;
            slide.ElementsRemoved += OnElementsRemoved;
            slide.Elements.ForEach(x =>
            {
                StartManipulate(x);
            });
        }

        void IModePrepareOperation.OnSwitchOff()
        {
            var slide = CurrentSlide;
            slide.ElementsAdded -= OnElementsAdded;
            slide.ElementsRemoved -= OnElementsRemoved;
            // Any stylus manipulation still in progress is cancelled before the elements lose
            // their handlers.
            _handler.OnManipulationCanceled();
            slide.Elements.ForEach(x => { StopManipulate(x); });
        }

        private void OnElementsAdded(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x =>
            {
                StartManipulate(x);
            });
        }

        private void OnElementsRemoved(object sender, RoutedCollectionChangedEventArgs<Element> e)
        {
            e.Items.ForEach(x =>
            {
                StopManipulate(x);
            });
        }

        private void StartManipulate(UIElement element, object sender = null)
        {
            IElementManipulationAdapter adapter;
            if (element is Element elm)
            {
                adapter = new ElementManipulationAdapter(CurrentSlide, elm);
            }
            else if (element is IElementManipulationAdapter adapt)
            {
                adapter = adapt;
            }
            else
            {
                // Only Element instances, which get a new adapter, and UI elements that are
                // themselves adapters are accepted.
                throw new NotSupportedException("暂仅支持对 Element（和 SelectionBox）进行操作抽象。");
            }

            sender = sender ?? element;
            // Indexer assignment replaces any earlier adapter for the same sender without
            // throwing.
            _elementHostMapping[sender] = adapter;
            element.StylusDown += _handler.OnStylusDown;
            element.StylusMove += _handler.OnStylusMove;
            element.StylusUp += _handler.OnStylusUp;
            element.StylusLeave += _handler.OnStylusLeave;
        }

        private void StopManipulate(UIElement element, object sender = null)
        {
            sender = sender ?? element;
            // An element that was never started is skipped entirely, so its handlers and the
            // dictionary stay as they were.
            if (_elementHostMapping.ContainsKey(sender))
            {
                _elementHostMapping.Remove(sender);
                element.StylusDown -= _handler.OnStylusDown;
                element.StylusMove -= _handler.OnStylusMove;
                element.StylusUp -= _handler.OnStylusUp;
                element.StylusLeave -= _handler.OnStylusLeave;
            }
        }
    }
}
