/*
 * Message payloads carried by the string-keyed notify channels. Each message type derives from
 * NotifyInfo, so the view model can echo its TraceID in replies. MedalInfo is only an entry inside
 * AwardedMedalInfo. The types only hold data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Sytazo.Fundamental.Extensions;
using Sytazo.Fundamental.Json;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 表示通知的信息。
    /// </summary>
    public class NotifyInfo
    {
        /// <summary>
        /// 消息跟踪 ID。
        /// </summary>
        public string TraceID { get; set; }
    }

    /// <summary>
    /// 表示请求插入图片。
    /// </summary>
    public class InsertPhotoInfo : NotifyInfo
    {
        /// <summary>
        /// 文件的 ID 。
        /// </summary>
        public string Id { get; set; }
    }

    public class IntertingPhotoDetailsInfo : NotifyInfo
    {
        /// <summary>
        /// Each entry pairs a photo's file path with its rotation.
        /// </summary>
        public IList<(string path, double rotation)> PhotoPaths { get; set; }
    }
    /// <summary>
    /// 表示进入放大图片模式。
    /// </summary>
    public class EnlargePhotoInfo : NotifyInfo
    {
        /// <summary>
        /// 图片 ID。
        /// </summary>
        public string Id { get; set; }
    }

    /// <summary>
    /// 表示变换图片。
    /// </summary>
    public class TransformPhotoInfo : NotifyInfo
    {
        /// <summary>
        /// 图片 ID。
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 旋转角度。
        /// </summary>
        public int Rotation { get; set; }

        /// <summary>
        /// 平移矩阵。
        /// </summary>
        public double[] Transform { get; set; }
    }

    public class ChangePhotoShowsStateInfo : NotifyInfo
    {
        /// <summary>
        /// Used in both directions: it carries the state the other side asks for, and the Minimized
        /// or Maximized state the PC commands announce.
        /// </summary>
        public WindowState WindowState { get; set; }
    }

    public class ClearAnnotationsInfo : NotifyInfo
    {
        /// <summary>
        /// Holds the id that OnClearAnnotationsFromPc creates with Guid.NewGuid and also passes to
        /// the board's clear call.
        /// </summary>
        public string Action { get; set; }
    }

    public class AwardedMedalInfo : NotifyInfo
    {
        public string Id { get; set; }

        /// <summary>
        /// Passed with Id to AwardedMedals.UpdateAsync as one update.
        /// </summary>
        public List<MedalInfo> Medals { get; set; }
    }

    public class MedalInfo
    {
        public string MedalType { get; set; }

        public string ImageUrl { get; set; }

        public string SoundUrl { get; set; }
    }
}
