using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Settings
{
    /// <summary>
    /// 元素板子设置
    /// </summary>
    public class ElementBoardSettings : BoardSettings
    {
        /// <summary>
        /// 元素变换功能启用
        /// </summary>
        public bool IsElementTransformEnabled { get; set; }

        /// <summary>
        /// 组内部选择启用
        /// </summary>
        public bool IsGroupInnerSelectionEnabled { get; set; }
    }
}
