/*
 * Defines the main log record, whose members map to short JSON keys through DataMember names.
 * These are user and trace ids, a category with five extra category strings, seven type strings,
 * numeric, double and long slots, a timestamp, a summary, two digests, a description and a
 * message. Defaults are set so that unset fields still carry a value: Category starts as
 * UnknownCategory, both digests start as DefaultDigest, and Description and Message start as empty
 * strings. StackTraceMessage and the digests have internal setters, so only code in this assembly
 * fills them. SimpleJsonHelper.ToJson writes these members under the same keys, and SimpleReporter
 * reads Category to decide whether a caller set it.
 */
using System.Runtime.Serialization;

namespace Sytazo.DotNet.DataCollection.Model
{
    /// <summary>
    /// DataContract makes serialization opt-in: only members marked DataMember, including internal
    /// ones and those inherited from LogDataFoundation, are written, under their Name keys.
    /// Subclass members marked IgnoreDataMember stay out.
    /// </summary>
    [DataContract]
    public class LogDataBase : LogDataFoundation
    {
        /// <summary>
        /// Placeholder given to StackTraceDigest and MethodDigest at construction. ToJson writes it
        /// through unchanged, so a record whose digests were never computed still sends a non-empty
        /// value.
        /// </summary>
        private const string DefaultDigest = "NULL_DIGEST";
        /// <summary>
        /// Internal so SimpleReporter.FilterCheck can compare against it. Because Category starts
        /// with this value, FilterCheck treats it like null or whitespace, meaning no category was
        /// chosen, and replaces it; any other value makes FilterCheck throw.
        /// </summary>
        internal const string UnknownCategory = "UNKNOWN_CATEGORY";

        /// <summary>
        ///     用户id
        /// </summary>
        [DataMember(Name = "uid")]
        public string UserId { get; set; }

        /// <summary>
        ///     跟踪id
        /// </summary>
        [DataMember(Name = "traceId")]
        public string TraceId { get; set; }

        /// <summary>
        ///     分类 相当于前端的category
        /// </summary>  
        [DataMember(Name = "category")]
        public string Category { get; set; } = UnknownCategory;

        /// <summary>
        ///     特殊字段1
        /// </summary>
        [DataMember(Name = "category1")]
        public string Category1 { get; set; }

        /// <summary>
        ///     特殊字段2
        /// </summary>
        [DataMember(Name = "category2")]
        public string Category2 { get; set; }

        /// <summary>
        ///     特殊字段3
        /// </summary>
        [DataMember(Name = "category3")]
        public string Category3 { get; set; }

        /// <summary>
        ///     特殊字段4
        /// </summary>
        [DataMember(Name = "category4")]
        public string Category4 { get; set; }

        /// <summary>
        ///     特殊字段5
        /// </summary>
        [DataMember(Name = "category5")]
        public string Category5 { get; set; }

        /// <summary>
        ///     类型1
        /// </summary>
        [DataMember(Name = "type1")]
        public string DataType1 { get; set; }

        /// <summary>
        ///     类型2
        /// </summary>
        [DataMember(Name = "type2")]
        public string DataType2 { get; set; }

        /// <summary>
        ///     类型3
        /// </summary>
        [DataMember(Name = "type3")]
        public string DataType3 { get; set; }

        /// <summary>
        ///     类型4
        /// </summary>
        [DataMember(Name = "type4")]
        public string DataType4 { get; set; }

        /// <summary>
        ///     类型5
        /// </summary>
        [DataMember(Name = "type5")]
        public string DataType5 { get; set; }

        /// <summary>
        ///     类型6
        /// </summary>
        [DataMember(Name = "type6")]
        public string DataType6 { get; set; }

        /// <summary>
        ///     类型7
        /// </summary>
        [DataMember(Name = "type7")]
        public string DataType7 { get; set; }

        /// <summary>
        ///     堆栈信息 通过解析Exception得到
        /// </summary>
        [DataMember(Name = "stacktrace")]
        internal string StackTraceMessage { get; set; }

        /// <summary>
        ///     事件值
        /// </summary>
        [DataMember(Name = "value")]
        public long NumberValue { get; set; }

        /// <summary>
        ///     优先级
        /// </summary>
        [DataMember(Name = "priority")]
        public long Priority { get; set; }

        /// <summary>
        ///     额外的自定义字段，通过JSON的方式添加进去
        /// </summary>
        [DataMember(Name = "custom_tags")]
        public string Tags { get; set; }

        /// <summary>
        ///     手机本地采集UTC时间戳
        /// </summary>
        [DataMember(Name = "localTimestamp")]
        public long LocalTimestamp { get; set; }

        /// <summary>
        ///     自定义double类型数据1
        /// </summary>
        [DataMember(Name = "double_value1")]
        public double DoubleValue1 { get; set; }

        /// <summary>
        ///     自定义double类型数据2
        /// </summary>
        [DataMember(Name = "double_value2")]
        public double DoubleValue2 { get; set; }

        /// <summary>
        ///     自定义double类型数据3
        /// </summary>
        [DataMember(Name = "double_value3")]
        public double DoubleValue3 { get; set; }

        /// <summary>
        ///     自定义long类型数据1
        /// </summary>
        [DataMember(Name = "long_value1")]
        public long LongValue1 { get; set; }

        /// <summary>
        ///     自定义long类型数据2
        /// </summary>
        [DataMember(Name = "long_value2")]
        public long LongValue2 { get; set; }

        /// <summary>
        ///     自定义long类型数据3
        /// </summary>
        [DataMember(Name = "long_value3")]
        public long LongValue3 { get; set; }

        /// <summary>
        ///     上报原始数据摘要
        /// </summary>
        [DataMember(Name = "summary")]
        public string Summary { get; set; }

        /// <summary>
        ///     异常时的堆栈信息MD5摘要
        /// </summary>
        [DataMember(Name = "stacktrace_digest")]
        internal string StackTraceDigest { get; set; } = DefaultDigest;

        /// <summary>
        ///     异常对象MD5摘要
        /// </summary>
        [DataMember(Name = "method_digest")]
        internal string MethodDigest { get; set; } = DefaultDigest;
        
        /// <summary>
        ///     异常或者其他出现的状态描述
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; } = "";

        /// <summary>
        ///     异常或者其他出现的消息
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; } = "";
    }
}
