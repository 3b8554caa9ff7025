/*
 * Names the client and the perception server must agree on: the pipe name of the server and the
 * route strings for each request and notification.
 */
namespace Taldevan.DocumentPerception.Communication;

public static class IpcConstValues
{
    /// <summary>
    /// Unlike the route constants, this can be set. PerceptionClient reads it again on every
    /// request, so a change affects later calls.
    /// </summary>
    public static string PerceptionServerCommunicationPipeName { get; set; } = "NorvavanScreenPerception_Perception_Manager_IPC_Pipe";
    public const string FetchDocumentInfosRoutedPath = "FetchDocumentInfos";
    public const string SyncDocumentPagesRoutedPath = "SyncDocumentPages";
    public const string StartDocumentPerceptionRoutedPath = "StartDocumentPerception";
    public const string ShowDocumentPerceptionResultRoutedPath = "ShowDocumentPerceptionResult";
    public const string DocumentPerceptionStatusChangedRoutedPath = "DocumentPerceptionStatusChanged";
    public const string RestartDocumentPerceptionRoutedPath = "RestartDocumentPerception";
}
