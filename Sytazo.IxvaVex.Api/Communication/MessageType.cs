namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// Content ids of the PPT remote control (group <see cref="SubprotocolType.PptAssistant"/>):
    /// each request is followed by its response.
    /// </summary>
    public enum MessageType
    {
        PPT_REQUEST_PROTOCOL_VERSION = 1,
        PPT_RESPONSE_PROTOCOL_VERSION = 2,
        PPT_REQUEST_PPT_INFO = 3,
        PPT_RESPONSE_PPT_INFO = 4,
        PPT_NOTIFY_EXECUTION_RESULT = 5,
        PPT_PREVIOUS_PAGE = 6,
        PPT_RESPONSE_PREVIOUS_PAGE = 7,
        PPT_NEXT_PAGE = 8,
        PPT_RESPONSE_NEXT_PAGE = 9,
        PPT_GOTO_SLIDE = 10,
        PPT_RESPONSE_GOTO_SLIDE = 11,
        PPT_NOTIFY_PPT_STATUS_CHANGED = 12,
    }
}
