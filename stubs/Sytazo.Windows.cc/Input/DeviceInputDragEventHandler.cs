// Stand-in for Sytazo.Windows.Input.DeviceInputDragEventHandler (the maker's WPF library).

namespace Sytazo.Windows.Input
{
    public delegate void DeviceInputDragEventHandler(object sender, DeviceInputDragEventArgs e);
}
