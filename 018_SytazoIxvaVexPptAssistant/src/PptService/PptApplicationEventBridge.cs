/*
 * Relays four PowerPoint application events to C# events. Each private handler drops the call once
 * the bridge is disposed, logs the managed thread id (except for next-slide), and raises its event
 * through _log.IgnoreException. Dispose marks the bridge disposed and unsubscribes from the
 * application only when _subscribed shows a subscription was made.
 */
using System;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Microsoft.Office.Interop.PowerPoint;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// 将<see cref="Application"/> COM事件桥接到有类型的C#事件，所有回调均在COM STA线程上执行，
    /// 消费者需要把工作封送到UI线程。
    /// </summary>
    internal sealed partial class PptApplicationEventBridge : IDisposable
    {
        private readonly ILogTracer _log;
        private readonly Application _app;
        /// <summary>
        /// Tracks whether handlers are attached to _app; Dispose reads it to skip unsubscribing
        /// when nothing was attached.
        /// </summary>
        private bool _subscribed;
        private bool _disposed;

        public PptApplicationEventBridge(ILogTracer log, Application app)
        {
            _log = log;
            _app = app;
        }

        public event Action<SlideShowWindow>? SlideShowBegin;

        public event Action<Presentation>? SlideShowEnd;

        public event Action<SlideShowWindow>? SlideShowNextSlide;

        public event Action<Presentation>? PresentationCloseFinal;

        private void OnBegin(SlideShowWindow wn)
        {
            if (_disposed)
            {
                return;
            }

            _log.Info($"[Event] SlideShowBegin tid={Environment.CurrentManagedThreadId}");
            _log.IgnoreException(() => SlideShowBegin?.Invoke(wn));
        }

        private void OnEnd(Presentation pres)
        {
            if (_disposed)
            {
                return;
            }

            _log.Info($"[Event] SlideShowEnd tid={Environment.CurrentManagedThreadId}");
            _log.IgnoreException(() => SlideShowEnd?.Invoke(pres));
        }

        /// <summary>
        /// Fires on every slide change and, unlike the other handlers, writes no log line.
        /// </summary>
        private void OnNext(SlideShowWindow wn)
        {
            if (_disposed)
            {
                return;
            }

            _log.IgnoreException(() => SlideShowNextSlide?.Invoke(wn));
        }

        private void OnClose(Presentation pres)
        {
            if (_disposed)
            {
                return;
            }

            _log.Info($"[Event] PresentationCloseFinal tid={Environment.CurrentManagedThreadId}");
            _log.IgnoreException(() => PresentationCloseFinal?.Invoke(pres));
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // Setting _disposed first makes the handlers ignore events that still arrive during or
            // after unsubscribing, and makes later Dispose calls return at once.
            _disposed = true;
            if (!_subscribed)
            {
                return;
            }

            SyntacticSugar.IgnoreException(_log, Unsubscribe, null, nameof(Dispose));
        }
    }
}
