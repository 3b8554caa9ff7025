/*
 * Shared static slots where mirror startup stages can record timestamps as strings, readable
 * across the process, each null until assigned.
 */
namespace Sytazo.IxvaVex.WebRtcAssistant.Browser;

internal static class MirrorProcessLifeSpan
{
    public static string? StartTimeStamp;
    public static string? TcpConnectTimeStamp;

    public static string? ReceiveStartRtcMessageTimeStamp;

    public static string? MirrorWindowLoadedTimeStamp;

    public static string? MirrorBrowserLoadedTimeStamp;

    public static string? SetOfferTimeStamp;
    public static string? ReceiveAnswserTimeStamp;



}
