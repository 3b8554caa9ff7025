// Stand-in for Sytazo.Windows.Input.DeviceType (the maker's WPF library).

namespace Sytazo.Windows.Input
{
    public enum DeviceType
    {
        Mouse,
        Stylus,
        Touch,
        Dual,
    }
}
