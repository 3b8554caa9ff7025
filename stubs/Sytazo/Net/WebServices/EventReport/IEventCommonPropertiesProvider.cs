// Stand-in for Sytazo.Net.WebServices.EventReport: the properties sent with every event.
using System.Collections.Generic;

namespace Sytazo.Net.WebServices.EventReport
{
    public interface IEventCommonPropertiesProvider
    {
        IDictionary<string, object> BuildCommonProperties();

        IDictionary<string, object> FilterCommonProperties(IDictionary<string, object> commonProperties);
    }
}
