using System.Runtime.Serialization;

namespace Sytazo.DotNet.DataCollection.Model
{
    [DataContract]
    public class LogDataBase : LogDataFoundation
    {
        /// <summary>
        /// The default digests stay in place until something else assigns them, so records can
        /// still be grouped by this fixed value.
        /// </summary>
        internal const string DefaultDigest = "NULL_DIGEST";
        internal const string UnknownCategory = "UNKNOWN_CATEGORY";

        /// <summary>
        /// 用户 ID
        /// Grail: uid
        /// </summary>
        [DataMember(Name = "uid")]
        public string? UserId { get; set; }

        /// <summary>
        /// 本次会话跟追踪 id（用于整个调用链的追踪，适用于分布式系统）
        /// </summary>
        [DataMember(Name = "traceId")]
        public string? TraceId { get; set; }

        /// <summary>
        /// 记录日志时的分类，业务方自已定义字符串
        /// Git:   Category
        /// Grail: category1
        /// </summary>
        [DataMember(Name = "category1")]
        public string? Category1 { get; set; }

        /// <summary>
        /// 类型2
        /// </summary>
        [DataMember(Name = "category2")]
        public string? Category2 { get; set; }

        /// <summary>
        /// 类型3
        /// </summary>
        [DataMember(Name = "category3")]
        public string? Category3 { get; set; }

        /// <summary>
        /// 类型4
        /// </summary>
        [DataMember(Name = "category4")]
        public string? Category4 { get; set; }

        /// <summary>
        /// 类型5
        /// </summary>
        [DataMember(Name = "category5")]
        public string? Category5 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型，用于区分自动日志还是手动日志
        /// Git:   DataType1
        /// Grail: type1
        /// </summary>
        [DataMember(Name = "type1")]
        public string? DataType1 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型2
        /// </summary>
        [DataMember(Name = "type2")]
        public string? DataType2 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型3
        /// </summary>
        [DataMember(Name = "type3")]
        public string? DataType3 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型4
        /// </summary>
        [DataMember(Name = "type4")]
        public string? DataType4 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型5
        /// </summary>
        [DataMember(Name = "type5")]
        public string? DataType5 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型6
        /// </summary>
        [DataMember(Name = "type6")]
        public string? DataType6 { get; set; }

        /// <summary>
        /// 提供日志复盘的类型7
        /// </summary>
        [DataMember(Name = "type7")]
        public string? DataType7 { get; set; }

        /// <summary>
        /// 序列化使用的属性，需要调用 StackTrace 的 ToString 方法
        /// Git:   StackTraceMessage
        /// Grail: stacktrace
        /// </summary>
        [DataMember(Name = "stacktrace")]
        internal string? StackTraceMessage { get; set; }

        /// <summary>
        /// 统计用的数值：埋点日志时可以赋值
        /// </summary>
        [DataMember(Name = "value")]
        public long NumberValue { get; set; }

        /// <summary>
        /// 报警、统计用的优先级
        /// Git:   Priority
        /// Grail: priority
        /// </summary>
        [DataMember(Name = "priority")]
        public long Priority { get; set; }

        /// <summary>
        /// 自定义 Tag
        /// Git:   Tags
        /// Grail: custom_tags
        /// </summary>
        [DataMember(Name = "custom_tags")]
        public string? Tags { get; set; }

        /// <summary>
        /// 客户端记录日志的本地时间戳
        /// Git:   localTimestamp
        /// Grail: localTimestamp
        /// </summary>
        [DataMember(Name = "localTimestamp")]
        public long LocalTimestamp { get; set; }

        /// <summary>
        /// double类型的检索字段
        /// </summary>
        [DataMember(Name = "double_value1")]
        public double DoubleValue1 { get; set; }

        /// <summary>
        /// double类型的检索字段
        /// </summary>
        [DataMember(Name = "double_value2")]
        public double DoubleValue2 { get; set; }

        /// <summary>
        /// double类型的检索字段
        /// </summary>
        [DataMember(Name = "double_value3")]
        public double DoubleValue3 { get; set; }

        /// <summary>
        /// long类型的检索字段
        /// </summary>
        [DataMember(Name = "long_value1")]
        public long LongValue1 { get; set; }

        /// <summary>
        /// long类型的检索字段
        /// </summary>
        [DataMember(Name = "long_value2")]
        public long LongValue2 { get; set; }

        /// <summary>
        /// long类型的检索字段
        /// </summary>
        [DataMember(Name = "long_value3")]
        public long LongValue3 { get; set; }
        
        
        /// <summary>
        /// 事件摘要，支持自定义的日志 Summary 信息
        /// </summary>
        [DataMember(Name = "summary")]
        public string? Summary { get; set; }
        
        /// <summary>
        /// 事件简写，为数据聚合使用
        /// </summary>
        [DataMember(Name = "category")]
        public string? Category { get; set; } = UnknownCategory;

        /// <summary>
        /// 堆栈摘要：用于日志聚合
        /// </summary>
        [DataMember(Name = "stacktrace_digest")]
        internal string? StackTraceDigest { get; set; } = DefaultDigest;

        /// <summary>
        /// 无堆栈的方法摘要：用于日志聚合
        /// </summary>
        [DataMember(Name = "method_digest")]
        internal string? MethodDigest { get; set; } = DefaultDigest;
        
        /// <summary>
        /// 日志描述，可直接表示为消息内容。
        /// Git:   Description
        /// Grail: description
        /// </summary>
        [DataMember(Name = "description")]
        public string? Description { get; set; } = "";

        /// <summary>
        /// 文本类型。
        /// Grail: message
        /// </summary>
        [DataMember(Name = "message")]
        public string? Message { get; set; } = "";
    }
}
