/*
 * A string-keyed publish/subscribe registry. Handlers register under a notify id with a typed
 * Action, and Notify calls each handler under that id in registration order. Each typed handler is
 * wrapped in a closure that casts the NotifyInfo back to T. The original delegate's hash code is
 * kept so the pair can be matched again for duplicate checks and removal. The two subclasses give
 * this same behavior to the two message directions.
 */
using Sytazo.Composition;
using Sytazo.Fundamental.Extensions;
using Sytazo.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Norvavan.PhotoShows
{
    class NotifyBase
    {
        private class NotifyHandler
        {
            public string NotifyId { get; }

            public Action<NotifyInfo> Handle { get; }

            public int HandleHashCode { get; }

            public NotifyHandler(string notifyId, Action<NotifyInfo> handle, int handleHashCode)
            {
                NotifyId = notifyId;
                Handle = handle;
                HandleHashCode = handleHashCode;
            }
        }

        public void RegisterNotify<T>(string notifyId, Action<T> handler) where T : NotifyInfo
        {
            if (notifyId == null)
            {
                throw new ArgumentNullException(nameof(notifyId));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // A pair counts as registered when the id and the delegate hash code both match; the
            // wrapper can't be compared because each call makes a new one.
            var index = _notifyHandlers.FirstIndexOf(notify =>
                (notify.NotifyId.Equals(notifyId) && notify.HandleHashCode == handler.GetHashCode()));

            if (index != -1)
            {
                throw new InvalidOperationException("相同的notifyId 与 Action 绑定多次");
            }

            // The cast throws InvalidCastException if Notify is later given a payload that isn't a
            // T.
            void Handler(NotifyInfo info) => handler((T)info);

            _notifyHandlers.Add(new NotifyHandler(notifyId, Handler, handler.GetHashCode()));
        }

        public void UnregisterNotify<T>(string notifyId, Action<T> handler) where T : NotifyInfo
        {
            if (notifyId == null)
            {
                throw new ArgumentNullException(nameof(notifyId));
            }

            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // Removes only the first match; an unknown pair is ignored.
            var notifyHandler = _notifyHandlers.FirstOrDefault(notify =>
                (notify.NotifyId.Equals(notifyId) && notify.HandleHashCode == handler.GetHashCode()));

            if (notifyHandler != null)
            {
                _notifyHandlers.Remove(notifyHandler);
            }

        }

        public void Notify<T>(string notifyId, T notifyInfo) where T : NotifyInfo
        {
            // ToList copies the matching handlers before any of them runs, so a handler that
            // registers or unregisters doesn't disturb this dispatch; an exception in one handler
            // stops the rest.
            _notifyHandlers.Where(notify => notify.NotifyId.Equals(notifyId)).ToList()
                .ForEach(notify => notify.Handle(notifyInfo));
        }


        private IList<NotifyHandler> _notifyHandlers = new List<NotifyHandler>();
    }

    class NotifyFromOther : NotifyBase, INotifyFromOther { }
    class NotifyFromPhotoShows : NotifyBase,  INotifyFromPhotoShows{ }
}
