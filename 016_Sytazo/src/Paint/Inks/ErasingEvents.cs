/*
 * Registers four bubbling routed events for the erasing stages starting, started, completed and
 * canceled, with Board as owner, and gives helpers that attach a typed handler to any UIElement.
 * Each stage has its own args type deriving from a common base that only forwards to the
 * RoutedEventArgs constructors, so a handler can tell the stage by its type.
 */
using System;
using System.Windows;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public static class ErasingEvents
    {
        /// <summary>
        /// Registration runs once in the static initializer; WPF throws ArgumentException if
        /// another routed event with the same name is registered for Board. The handler type is
        /// EventHandler of the matching args, and AddHandler rejects a delegate of any other type.
        /// </summary>
        public static readonly RoutedEvent ErasingStartingEvent = EventManager.RegisterRoutedEvent(
            "ErasingStarting", RoutingStrategy.Bubble, typeof(EventHandler<ErasingStartingRoutedEventArgs>),
            typeof(Board));

        public static readonly RoutedEvent ErasingStartedEvent = EventManager.RegisterRoutedEvent(
            "ErasingStarted", RoutingStrategy.Bubble, typeof(EventHandler<ErasingStartedRoutedEventArgs>),
            typeof(Board));

        public static readonly RoutedEvent ErasingCompletedEvent = EventManager.RegisterRoutedEvent(
            "ErasingCompleted", RoutingStrategy.Bubble, typeof(EventHandler<ErasingCompletedRoutedEventArgs>),
            typeof(Board));

        public static readonly RoutedEvent ErasingCanceledEvent = EventManager.RegisterRoutedEvent(
            "ErasingCanceled", RoutingStrategy.Bubble, typeof(EventHandler<ErasingCanceledRoutedEventArgs>),
            typeof(Board));

        /// <summary>
        /// Because the events bubble, a handler on an ancestor of the raising element also receives
        /// them, unless an earlier handler marks the event handled, since these helpers do not ask
        /// for handled events.
        /// </summary>
        public static void AddErasingStartingHandler(UIElement element, EventHandler<ErasingStartingRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingStartingEvent, handler);
        }

        public static void AddErasingStartedHandler(UIElement element, EventHandler<ErasingStartedRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingStartedEvent, handler);
        }

        public static void AddErasingCompletedHandler(UIElement element, EventHandler<ErasingCompletedRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingCompletedEvent, handler);
        }

        public static void AddErasingCanceledHandler(UIElement element, EventHandler<ErasingCanceledRoutedEventArgs> handler)
        {
            element.AddHandler(ErasingCanceledEvent, handler);
        }
    }

    /// <summary>
    /// When raised without an explicit source, WPF sets the source to the raising element.
    /// </summary>
    public class ErasingRoutedEventArgs : RoutedEventArgs
    {
        public ErasingRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public ErasingRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public class ErasingStartingRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingStartingRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public ErasingStartingRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public class ErasingStartedRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingStartedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public ErasingStartedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public class ErasingCompletedRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingCompletedRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public ErasingCompletedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    public class ErasingCanceledRoutedEventArgs : ErasingRoutedEventArgs
    {
        public ErasingCanceledRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public ErasingCanceledRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
