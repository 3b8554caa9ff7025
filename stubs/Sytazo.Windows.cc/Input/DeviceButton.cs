// Stand-in for Sytazo.Windows.Input.DeviceButton (the maker's WPF library).

namespace Sytazo.Windows.Input
{
    public enum DeviceButton
    {
        None,
        Primary,
        Right,
    }
}
