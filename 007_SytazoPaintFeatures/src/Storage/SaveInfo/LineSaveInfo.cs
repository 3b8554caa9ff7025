using System.Windows;
using Sytazo.Storage;

namespace Sytazo.Paint.Features.Storage.SaveInfo
{
    /// <summary>
    /// 线条
    /// </summary>
    [SaveInfoContract("Line")]
    public class LineSaveInfo : Sytazo.Storage.SaveInfo
    {
        /// <summary>
        /// 箭头前端
        /// </summary>
        [SaveInfoMember("HeadEnd", Description = "箭头前端")]
        public ArrowSaveInfo HeadEnd { get; set; }

        /// <summary>
        /// 箭头末端
        /// </summary>
        [SaveInfoMember("TailEnd", Description = "箭头末端")]
        public ArrowSaveInfo TailEnd { get; set; }
    }
}
