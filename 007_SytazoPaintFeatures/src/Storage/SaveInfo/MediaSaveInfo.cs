/*
 * Base record for audio and video elements. It stores a required source URI, an optional media
 * name, a runtime-flagged duration, the clip start and end times, the volume and the play points.
 * The constructor gives volume a non-zero starting value.
 */
using System;
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

// ReSharper disable once CheckNamespace

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <inheritdoc />
    /// <summary>
    ///     媒体元素存储信息的基类
    /// </summary>
    public abstract class MediaSaveInfo : ElementSaveInfo
    {
        /// <summary>
        ///     意图获取或设置存储信息的媒体名称
        /// </summary>
        [SaveInfoMember(
            "MediaName")]
        public string MediaName { get; set; }

        /// <summary>
        ///     媒体的资源地址
        /// </summary>
        [SaveInfoMember(
            "Source",
            IsRequired = true)]
        public Uri Source { get; set; }

        /// <summary>
        ///     获取媒体的时长，单位：秒
        /// </summary>
        [SaveInfoMember(
            "Duration",
            IsRuntime = true)]
        public TimeSpan Duration { get; set; }

        /// <summary>
        ///     裁剪开始
        /// </summary>
        [SaveInfoMember(
            "ClipStart")]
        public TimeSpan ClipStart { get; set; }

        /// <summary>
        ///     裁剪结束
        /// </summary>
        [SaveInfoMember(
            "ClipEnd")]
        public TimeSpan ClipEnd { get; set; }

        /// <summary>
        ///     意图获取或设置存储信息的音量大小
        /// </summary>
        [SaveInfoMember(
            "Volume")]
        public double Volume { get; set; }

        /// <summary>
        /// 视频批注信息
        /// </summary>
        [SaveInfoMember(
            "PlayPoints")]
        public TimeSpanArray PlayPoints { get; set; }

        /// <inheritdoc />
        protected MediaSaveInfo()
        {
            // A new record stores 0.5 for Volume unless it is set later, instead of the double
            // default of 0.
            Volume = 0.5;
        }
    }
}
