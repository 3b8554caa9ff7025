/*
 * Holds string identifiers for events, here the start-mirror offer event.
 */
namespace Sytazo.IxvaVex.WebRtcAssistant;

internal class EventIds
{
    /// <summary>
    /// 接收到小程序发来的开始投屏命令,内容为offer
    /// </summary>
    public const string RtcReceiveStartMirror = "Rtc_Receive_Start_Mirror";
}
