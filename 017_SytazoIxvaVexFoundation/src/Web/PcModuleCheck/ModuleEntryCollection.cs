using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    /// <summary>
    /// 属性组合
    /// </summary>
    [DataContract]
    public class ModuleEntryCollection
    {
        /// <summary>
        /// AI大屏投屏助手
        /// </summary>
        [DataMember(Name = "norvavanScreenPerceptionEntrance")]
        public ModuleEntryBase NorvavanScreenPerceptionEntrance { get; set; }

        /// <summary>
        /// AI大屏投屏助手（网页端）
        /// </summary>
        [DataMember(Name = "norvavanScreenPerceptionDeviceEntrance")]
        public ModuleEntryBase NorvavanScreenPerceptionDeviceEntrance { get; set; }
    }
}
