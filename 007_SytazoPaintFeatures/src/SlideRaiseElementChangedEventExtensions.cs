/*
 * Raises Slide.ElementsChangedEvent on a slide as RoutedElementsChangedEventArgs, whose bool is
 * false for the InProgress variants and true for the Finally variants. Every overload snapshots
 * its input with ToArray, and the single-item overloads wrap their argument in a one-item array
 * before forwarding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;

namespace Sytazo.Paint.Features 
{
    public static class SlideRaiseElementChangedEventExtensions
    {
        public static void RaiseElementChangedEventInProgress(this Slide slide, IEnumerable<ElementDelta> deltas)
        {
            slide.RaiseEvent(
                new RoutedElementsChangedEventArgs(Slide.ElementsChangedEvent,
                deltas.ToArray(), false));
        }

        public static void RaiseElementChangedEventFinally(this Slide slide, IEnumerable<ElementDelta> deltas)
        {
            slide.RaiseEvent(
                new RoutedElementsChangedEventArgs(Slide.ElementsChangedEvent,
                deltas.ToArray(), true));
        }

        public static void RaiseElementChangedEventFinally(this Slide slide, IEnumerable<Element> elements)
        {
            slide.RaiseEvent(
                new RoutedElementsChangedEventArgs(Slide.ElementsChangedEvent,
                elements.Select(x =>
                {
                    // For plain elements one delta is built per element, passing the same
                    // ElementSaveInfo object from GetElementSaveInfo as both info arguments.
                    ElementSaveInfo info = x.GetElementSaveInfo();
                    return new ElementDelta(x, info, info);
                }).ToArray(), true));
        }

        public static void RaiseElementChangedEventInProgress(this Slide slide, ElementDelta delta)
        {
            slide.RaiseElementChangedEventInProgress(new[] { delta });
        }

        public static void RaiseElementChangedEventFinally(this Slide slide, ElementDelta delta)
        {
            slide.RaiseElementChangedEventFinally(new[] { delta });
        }

        public static void RaiseElementChangedEventFinally(this Slide slide, Element element)
        {
            slide.RaiseElementChangedEventFinally(new[] { element });
        }
    }
}
