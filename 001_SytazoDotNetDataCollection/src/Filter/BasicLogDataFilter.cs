/*
 * Stamps each LogData with client environment fields before it is reported: capture time with UTC
 * offset, machine id, session id, OS and runtime versions, and client version from the properties
 * provider. Filter changes the instance it is given and returns it, and RunningLogger runs it
 * first, so later filters can override these values.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.DotNet.DataCollection.Utils;

namespace Sytazo.DotNet.DataCollection.Filter
{
    class BasicLogDataFilter : ILogDataFilter
    {
        public BasicLogDataFilter(IElasticSearchPropertiesProvider propertiesProvider)
        {
            PropertiesProvider = propertiesProvider;
        }
        
        /// <summary>
        /// Set once per process by the static constructor as a new GUID, a dash and the process id,
        /// so every record from this process shares it unless the caller already set its own.
        /// </summary>
        private static string SessionId { get; set; }

        private IElasticSearchPropertiesProvider PropertiesProvider { get; }

        static BasicLogDataFilter()
        {
            SessionId = string.Format("{0}-{1}", Guid.NewGuid(), GetProcessId());
        }

        public LogData Filter(LogData data)
        {
            data.DateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz", DateTimeFormatInfo.InvariantInfo);
            data.MacId = PropertiesProvider.MacId;
            if (string.IsNullOrWhiteSpace(data.MacId))
            {
                data.MacId = StaticInfoHelper.MacAddress;
            }

            if (string.IsNullOrWhiteSpace(data.SessionId))
            {
                data.SessionId = SessionId;
            }

            data.OsVersion = Environment.OSVersion.VersionString;
            data.DotnetVersion = StaticInfoHelper.NdpVersion;
            data.ClientVersion = PropertiesProvider.ClientVersion;
            data.ClientVersionValue = PropertiesProvider.ClientVersionValue;

            return data;
        }
        private static int GetProcessId()
        {
            return Process.GetCurrentProcess().Id;
        }
    }
}
