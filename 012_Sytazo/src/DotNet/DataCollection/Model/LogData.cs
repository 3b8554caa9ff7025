/*
 * Extends the serialized log record with runtime-only objects (an exception, a stack trace and a
 * string dictionary), which the data contract skips, and adds a shallow copy.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Sytazo.DotNet.DataCollection.Model
{
    [DataContract]
    public class LogData : LogDataBase
    {
        [IgnoreDataMember]
        public Exception Exception { get; set; }

        [IgnoreDataMember]
        public StackTrace StackTrace { get; set; }

        [IgnoreDataMember]
        public IDictionary<string, string> AdditionInfo { get; set; }

        public LogData Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares the same Exception,
            // StackTrace and dictionary instances with the original.
            return (LogData)MemberwiseClone();
        }
    }
}
