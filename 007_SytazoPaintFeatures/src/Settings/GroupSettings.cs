using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Settings
{
    /// <summary>
    /// 组的配置
    /// </summary>
    public class GroupSettings : BoardSettings
    {
        /// <summary>
        /// 是否启用组内部选择
        /// <p> 如果启用则不需要双击组即可直接选择组下的元素</p>
        /// </summary>
        public bool IsInnerSelectionEnabled { get; set; }
    }
}
