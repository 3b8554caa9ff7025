namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Short messages shown to the user; the owner is the window to show them over.
    /// </summary>
    public interface INotification
    {
        void ShowInfo(string message, object? owner = null);
    }
}
