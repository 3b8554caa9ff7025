/*
 * Static hub that raises erase start, running, complete and selection-erase events. The internal
 * On methods are the only way to raise them, so only this assembly fires them, while any code may
 * subscribe. Because the events are static, a handler stays attached until it is removed and
 * receives erasures from every sender.
 */
using System;
using System.ComponentModel;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Inks
{
    public static class EraseEventHelper
    {
        /// <summary>
        /// 橡皮是否可以用于擦除
        /// </summary>
        [Obsolete("耦合EasiNet，在解决完冲突删除")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool IsReady => IsReadyInvoker.Invoke();

        /// <summary>
        /// IsReady calls this delegate with no null check, so it must be assigned before IsReady is
        /// read, or reading it throws NullReferenceException.
        /// </summary>
        [Obsolete("耦合EasiNet，在解决完冲突删除")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Func<bool> IsReadyInvoker { private get; set; }

        public static event EventHandler<EraseStartEventArgs> EraseStart;

        internal static void OnEraseStart(object sender, EraseStartEventArgs args)
        {
            // With no subscribers the null-conditional call does nothing, and the same holds for
            // each On method below.
            EraseStart?.Invoke(sender, args);
        }

        public static event EventHandler<EraseRunningEventArgs> EraseRunning;

        internal static void OnEraseRunning(object sender, EraseRunningEventArgs args)
        {
            EraseRunning?.Invoke(sender, args);
        }

        public static event EventHandler<EraseCompleteEventArgs> EraseComplete;

        internal static void OnEraseComplete(object sender, EraseCompleteEventArgs args)
        {
            EraseComplete?.Invoke(sender, args);
        }

        public static event EventHandler<SelectionEraseEventArgs> SelectionEraseInvoked;

        internal static void OnSelectionEraseInvoked(object sender, SelectionEraseEventArgs args)
        {
            SelectionEraseInvoked?.Invoke(sender, args);
        }
    }
}
