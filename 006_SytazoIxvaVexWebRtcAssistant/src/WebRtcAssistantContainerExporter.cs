namespace Sytazo.IxvaVex.WebRtcAssistant;

/// <summary>
/// WebRtcAssistant 插件的资源导出。
/// </summary>
public sealed class WebRtcAssistantContainerExporter
{
}
