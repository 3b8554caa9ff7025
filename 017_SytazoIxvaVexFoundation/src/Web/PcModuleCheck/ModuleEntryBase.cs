using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    /// <summary>
    /// 电脑模块信息
    /// </summary>
    [DataContract]
    public class ModuleEntryBase
    {
        /// <summary>
        /// 模块名称
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [DataMember(Name = "enable")]
        public bool IsEnabled { get; set; }
    }
}
