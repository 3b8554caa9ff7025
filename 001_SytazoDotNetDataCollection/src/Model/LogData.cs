using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using Sytazo.DotNet.DataCollection.Utils;

namespace Sytazo.DotNet.DataCollection.Model
{
    /// <summary>
    /// 外部消费的数据对象，包含一些信息丢弃属性
    /// </summary>
    [DataContract]
    public class LogData : LogDataBase
    {
        /// <summary>
        /// 异常信息，需要记录异常类型、异常消息、异常堆栈、内部异常的信息
        /// </summary>
        [IgnoreDataMember]
        public Exception? Exception { get; set; }

        /// <summary>
        /// 当前打印日志的堆栈信息
        /// </summary>
        [IgnoreDataMember]
        public StackTrace? StackTrace { get; set; }

        /// <summary>
        /// 日志传输对象的额外自定义信息。
        /// </summary>
        [IgnoreDataMember]
        public IDictionary<string, string?>? AdditionInfo { get; set; }

        /// <summary>
        /// 克隆新的日志实例
        /// </summary>
        /// <returns></returns>
        public LogData Clone() => (LogData)MemberwiseClone();
    }
}
