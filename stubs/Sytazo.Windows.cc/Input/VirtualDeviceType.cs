// Stand-in for Sytazo.Windows.Input.VirtualDeviceType (the maker's WPF library).

namespace Sytazo.Windows.Input
{
    public enum VirtualDeviceType
    {
        None,
        Mouse,
        Cancelled,
        Pen,
        Touch,
        Stylus,
        Magic,
    }
}
