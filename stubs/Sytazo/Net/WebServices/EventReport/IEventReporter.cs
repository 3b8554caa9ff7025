// Stand-in for Sytazo.Net.WebServices.EventReport: something events can be reported to.
namespace Sytazo.Net.WebServices.EventReport
{
    public interface IEventReporter
    {
        void ReportEvent(string eventId);
    }
}
