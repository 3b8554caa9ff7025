using System.Runtime.Serialization;

namespace Sytazo.DotNet.DataCollection.Model
{
    /// <summary>
    /// The internal members below are written by BasicLogDataFilter, so callers cannot set them
    /// directly.
    /// </summary>
    [DataContract]
    public abstract class LogDataFoundation
    {
        /// <summary>
        /// 日志记录时的客户端版本
        /// Git:   ClientVersion
        /// Grail: version
        /// </summary>
        [DataMember(Name = "version")]
        internal string ClientVersion { get; set; } = "";

        /// <summary>
        /// 日志记录时的客户端版本号，用于统计的版本对比
        /// Git:   ClientVersionValue
        /// Grail: version_value
        /// </summary>
        [DataMember(Name = "version_value")]
        internal long ClientVersionValue { get; set; }

        /// <summary>
        /// MAC 地址
        /// Git:   MacId
        /// Grail: mid
        /// </summary>
        [DataMember(Name = "mid")]
        internal string? MacId { get; set; }

        /// <summary>
        /// 会话 ID
        /// Git:   SessionId
        /// Grail: sid
        /// </summary>
        [DataMember(Name = "sid")]
        public string? SessionId { get; set; }

        /// <summary>
        /// 操作系统版本
        /// Git:   OSVersion
        /// Grail: os
        /// </summary>
        [DataMember(Name = "os")]
        internal string? OsVersion { get; set; }

        /// <summary>
        /// Dotnet 运行时版本
        /// Git:   DotnetVersion
        /// Grail: dotnet
        /// </summary>
        [DataMember(Name = "dotnet")]
        internal string? DotnetVersion { get; set; }

        /// <summary>
        /// 日志数据捕获时间，这是客户端本地时间
        /// </summary>
        [DataMember(Name = "date_time")]
        internal string DateTime { get; set; } = "";
    }
}
