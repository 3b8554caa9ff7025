using System.Windows.Media;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 绘制笔的设置
    /// </summary>
    [SaveInfoContract("PenSetting")]
    public class PenSettingSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 线段末端的形状
        /// </summary>
        [SaveInfoMember("LineCap", Description = "线段末端的形状", DefaultValue = null)]
        public PenLineCap? LineCap { get; set; }

        /// <summary>
        /// 连接两条线或线段的形状
        /// </summary>
        [SaveInfoMember("LineJoin", Description = "连接两条线或线段的形状", DefaultValue = null)]
        public PenLineJoin? LineJoin { get; set; }

        /// <summary>
        /// 边框虚线类型
        /// </summary>
        [SaveInfoMember("DashStyle", Description = "边框虚线类型", DefaultValue = null)]
        [CanBeNull]
        public Sytazo.Storage.Standard.DashStyle DashStyle { get; set; }

        /// <summary>
        /// 箭头是否虚线
        /// </summary>
        [SaveInfoMember("IsArrowDash", Description = "箭头是否虚线", DefaultValue = null)]
        public bool? IsArrowDash { get; set; }
    }
}
