/*
 * Defines an attached bool IsSlideLock, false by default, and a bubbling SlideLock routed event.
 * When the property changes on a Slide, the change callback raises SlideLock with that slide as
 * source, so ancestors subscribed through AddSlideLockHandler are notified. On any other object
 * the value is stored but nothing is raised.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public static class SlideHelper
    {
        public static readonly RoutedEvent SlideLockEvent = EventManager.RegisterRoutedEvent(
            "SlideLock", RoutingStrategy.Bubble, typeof(EventHandler<SlideLockRoutedEventArgs>), typeof(SlideHelper));

        public static readonly DependencyProperty IsSlideLockProperty = DependencyProperty.RegisterAttached(
            "IsSlideLock", typeof(bool), typeof(SlideHelper), new PropertyMetadata(false, IsSlideLockPropertyChangedCallback));

        public static void AddSlideLockHandler(UIElement element, EventHandler<SlideLockRoutedEventArgs> handler)
        {
            element.AddHandler(SlideLockEvent, handler);
        }

        public static void RemoveSlideLockHandler(UIElement element, EventHandler<SlideLockRoutedEventArgs> handler)
        {
            element.RemoveHandler(SlideLockEvent, handler);
        }

        private static void RaiseSlideLockEvent(UIElement element)
        {
            element.RaiseEvent(new SlideLockRoutedEventArgs(SlideLockEvent, element));
        }

        /// <summary>
        /// WPF calls this only when the effective value actually changes, so setting the same value
        /// again raises no event; handlers read the new value with GetIsSlideLock.
        /// </summary>
        private static void IsSlideLockPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Slide slide)
            {
                RaiseSlideLockEvent(slide);
            }
        }

        public static void SetIsSlideLock(DependencyObject element, bool value)
        {
            element.SetValue(IsSlideLockProperty, value);
        }

        public static bool GetIsSlideLock(this DependencyObject element)
        {
            return (bool)element.GetValue(IsSlideLockProperty);
        }
    }

    public class SlideLockRoutedEventArgs : RoutedEventArgs
    {
        public SlideLockRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// Casts to the concrete handler type and invokes it directly, so handlers receive the
        /// typed args.
        /// </summary>
        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<SlideLockRoutedEventArgs>)genericHandler).Invoke(genericTarget, this);
        }
    }
}
