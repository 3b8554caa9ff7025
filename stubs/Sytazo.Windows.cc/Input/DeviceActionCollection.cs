// Stand-in for Sytazo.Windows.Input.DeviceActionCollection (the maker's WPF library).
using System.Collections.ObjectModel;
using System.Windows;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// The device actions of one element; adding attaches, removing detaches.
    /// </summary>
    public class DeviceActionCollection : Collection<DeviceAction>
    {
        private readonly UIElement _host;

        public DeviceActionCollection(UIElement host) => _host = host;

        protected override void InsertItem(int index, DeviceAction item)
        {
            base.InsertItem(index, item);
            item.Attach(_host);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Detach();
            }

            base.ClearItems();
        }
    }
}
