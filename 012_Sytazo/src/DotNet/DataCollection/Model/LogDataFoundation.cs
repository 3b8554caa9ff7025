/*
 * Holds the client and environment fields every log record carries: a numeric and a text client
 * version, a time string, device and session ids, and OS and .NET version strings. Every member
 * except SessionId has an internal setter, so only code in this assembly fills them.
 */
using System.Runtime.Serialization;

namespace Sytazo.DotNet.DataCollection.Model
{
    /// <summary>
    /// Abstract, so it is only created through subclasses such as LogDataBase. DateTime and
    /// ClientVersion start as empty strings rather than null.
    /// </summary>
    [DataContract]
    public abstract class LogDataFoundation
    {

        /// <summary>
        ///     客户端版本值
        /// </summary>
        [DataMember(Name = "version_value")]
        internal long ClientVersionValue { get; set; }

        /// <summary>
        ///     跟踪时间
        /// </summary>
        [DataMember(Name = "date_time")]
        internal string DateTime { get; set; } = "";

        /// <summary>
        ///     客户端版本
        /// </summary>
        [DataMember(Name = "version")]
        internal string ClientVersion { get; set; } = "";

        /// <summary>
        ///     设备ID
        /// </summary>
        [DataMember(Name = "mid")]
        internal string MacId { get; set; }

        /// <summary>
        ///     会话id
        /// </summary>
        [DataMember(Name = "sid")]
        public string SessionId { get; set; }

        /// <summary>
        ///     操作系统版本
        /// </summary>
        [DataMember(Name = "os")]
        internal string OsVersion { get; set; }
        /// <summary>
        ///     Dotnet版本信息
        /// </summary>
        [DataMember(Name = "dotnet")]
        internal string DotnetVersion { get; set; }
    }
}
