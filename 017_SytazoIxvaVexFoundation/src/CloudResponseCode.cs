namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// The cloud's error_code values the client tells apart.
    /// </summary>
    public enum CloudResponseCode
    {
        Success = 0,

        /// <summary>
        /// The cloud declined the request; its message is meant for the user.
        /// </summary>
        ServerBusy = 1,
    }
}
