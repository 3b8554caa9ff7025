/*
 * Two obsolete event-argument types carry the slide and element of a lock change. One is a routed
 * event whose source is the slide, and the other is a plain EventArgs. FromRoutedEventArgs copies
 * the slide and element from the routed form into the plain form.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("请使用 ElementIsLockedChangedRoutedEventArgs 代替")]
    public class ElementLockRoutedEventArgs : RoutedEventArgs
    {
        public Element Element { get; internal set; }
        public Slide Slide { get; internal set; }

        public ElementLockRoutedEventArgs(RoutedEvent routedEvent, Slide slide, Element element) : base(routedEvent, slide)
        {
            RoutedEvent = routedEvent;
            Slide = slide;
            Element = element;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("请使用 ElementIsLockedChangedEventArgs 代替")]
    public class ElementLockEventArgs : EventArgs
    {
        public Element Element { get; internal set; }
        public Slide Slide { get; internal set; }

        public ElementLockEventArgs(Slide slide, Element element)
        {
            Slide = slide;
            Element = element;
        }

        /// <summary>
        /// Copies only Slide and Element, so the routed event and its handled state are not carried
        /// over.
        /// </summary>
        public static ElementLockEventArgs FromRoutedEventArgs(ElementLockRoutedEventArgs e) => new ElementLockEventArgs(e.Slide, e.Element);
    }
}
