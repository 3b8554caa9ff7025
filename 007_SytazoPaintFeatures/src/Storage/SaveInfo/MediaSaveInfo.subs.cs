using Sytazo.Storage;
using Sytazo.Storage.Standard;
using Sytazo.Windows.Media;

// ReSharper disable once CheckNamespace

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <inheritdoc />
    /// <summary>
    ///     声音元素的存储信息
    /// </summary>
    [SaveInfoContract("Audio", Description = "音频")]
    public class AudioSaveInfo : MediaSaveInfo
    {
        /// <summary>
        /// 是否隐藏
        /// </summary>
        [SaveInfoMember("IsHidden", IsRuntime = false, Description = "是否隐藏Audio元素")]
        public bool IsHidden { get; set; }
    }

    /// <inheritdoc />
    /// <summary>
    ///     视频元素的存储信息
    /// </summary>
    [SaveInfoContract("Video", Description = "视频")]
    public class VideoSaveInfo : MediaSaveInfo
    {
        /// <summary>
        ///     获取视频元素的原始宽度
        /// </summary>
        [SaveInfoMember("NaturalVideoWidth", IsRuntime = true)]
        public int NaturalVideoWidth { get; set; }

        /// <summary>
        ///     获取视频元素的原始高度
        /// </summary>
        [SaveInfoMember("NaturalVideoHeight", IsRuntime = true)]
        public int NaturalVideoHeight { get; set; }

        /// <summary>
        ///     视频原生旋转角度
        /// </summary>
        [SaveInfoMember("NaturalVideoRotation", Description = "视频原生旋转角度")]
        public int NaturalVideoRotation { get; set; }

        /// <summary>
        ///     是否适配了视频原生的旋转角度（真：进入视频编辑的时候会将视频旋转到正常的角度，保存是传递真，假：直接进入视频编辑，旋转角度为负的状态，不做处理）
        /// </summary>
        [SaveInfoMember("NaturalVideoRotationAdapted", Description = "是否适配了视频原生旋转角度")]
        public bool NaturalVideoRotationAdapted { get; set; }
    }
}
