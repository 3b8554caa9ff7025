/*
 * Plain data holders: the outcome of a share, with its success flag, message and local QR code
 * path fixed at construction, and a slide screenshot with a settable URL.
 */
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.PptAssistant;

internal class PowerPointShareResult(bool success, string qrCodePath, string message)
{
    /// <summary>
    /// 上传结果
    /// </summary>
    public bool Success { get; } = success;

    /// <summary>
    /// 说明
    /// </summary>
    public string Message { get; } = message;

    /// <summary>
    /// 二维码本地路径
    /// </summary>
    public string QrCodePath { get; } = qrCodePath;
}

internal class SlideScreenshot : ISlideScreenshot
{
    public string Url { get; set; }
}
