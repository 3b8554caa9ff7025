namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// Error codes the client gives failures that have no HTTP status.
    /// </summary>
    public enum ClientErrorCode
    {
        UploadException = 40001,
        IOException = 40002,
        OtherException = 40003,
    }
}
