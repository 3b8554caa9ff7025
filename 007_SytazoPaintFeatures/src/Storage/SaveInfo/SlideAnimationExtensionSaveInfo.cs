using System;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 幻灯片动画扩展存储
    /// </summary>
    [SaveInfoExtension("SlideAnimationExtension", typeof(SlideSaveInfo), Description = "幻灯片动画扩展存储")]
    [SaveInfoContract("SlideAnimationExtension")]
    public class SlideAnimationExtensionSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 幻灯片动画切换音频文件资源
        /// </summary>
        [SaveInfoMember("TransitionMediaSource", IsRuntime = false, Description = "幻灯片动画切换音频文件资源")]
        public Uri TransitionMediaSource { get; set; }
    }
}
