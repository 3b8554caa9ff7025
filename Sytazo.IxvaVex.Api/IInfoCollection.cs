using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Event reporting and feedback.
    /// </summary>
    public interface IInfoCollection : Sytazo.Net.WebServices.EventReport.IEventReporter
    {
        Task CacheDataAsync();

        void FeedBack(string title, string content, string phone, IList<string> attachments, Action<bool> sentAction);

        void ReportEvent(string eventId);

        void ReportEvent<T>(string eventId, T eventValue) where T : struct;

        void ReportEvent(string eventId, string eventValue);

        void ReportEvent(string eventId, IDictionary<string, object> eventParams);

        void ReportEventImmediately(string eventId);

        void ReportEventImmediately<T>(string eventId, T eventValue) where T : struct;

        void ReportEventImmediately(string eventId, string eventValue);

        void ReportEventImmediately(string eventId, IDictionary<string, object> eventParams);
    }
}
