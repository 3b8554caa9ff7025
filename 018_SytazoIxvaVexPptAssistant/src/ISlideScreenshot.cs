/*
 * Declares a slide screenshot contract exposing only a settable Url string.
 */
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 幻灯片截图提供器接口。
/// </summary>
internal interface ISlideScreenshot
{
    string Url { get; set; }
}
