// Stand-in for Sytazo.Windows.Notifications.MessageResult (the maker's WPF library).
namespace Sytazo.Windows.Notifications
{
    public enum MessageResult
    {
        Positive,
        Negative,
        Canceled,
    }
}
