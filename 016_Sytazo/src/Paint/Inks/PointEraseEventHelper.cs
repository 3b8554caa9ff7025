/*
 * Raises point-erase notifications: one static event for operation synchronization, and four
 * public static delegate fields for start, erasing, complete and cancel. Because the four are
 * plain fields rather than events, any code can invoke them or assign them directly, and assigning
 * with = replaces every handler already attached.
 */
using System;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    [PublicAPI]
    public static class PointEraseEventHelper
    {
        public static event EventHandler<OperationSynchronousEventArgs> OperationSynchronous;

        internal static void OnOperationSynchronous(object sender, OperationSynchronousEventArgs args)
        {
            OperationSynchronous?.Invoke(sender, args);
        }

        /// <summary>
        /// Each On method invokes its field only when it is not null, so raising with no handlers
        /// does nothing.
        /// </summary>
        public static EventHandler<SelectEventArgs> PointEraseStartedEvent;

        internal static void OnPointEraseStarted(object sender, SelectEventArgs e)
        {
            PointEraseStartedEvent?.Invoke(sender, e);
        }

        public static EventHandler<SelectEventArgs> PointErasingEvent;

        internal static void OnPointErasing(object sender, SelectEventArgs e)
        {
            PointErasingEvent?.Invoke(sender, e);
        }

        public static EventHandler<SelectEventArgs> PointEraseCompletedEvent;

        internal static void OnPointEraseCompleted(object sender, SelectEventArgs e)
        {
            PointEraseCompletedEvent?.Invoke(sender, e);
        }

        public static EventHandler<SelectEventArgs> PointEraseCancelEvent;

        internal static void OnPointEraseCanceled(object sender, SelectEventArgs e)
        {
            PointEraseCancelEvent?.Invoke(sender, e);
        }
    }
}
