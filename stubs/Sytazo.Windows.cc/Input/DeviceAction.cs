// Stand-in for Sytazo.Windows.Input.DeviceAction (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// An input behaviour attached to an element through <see cref="DeviceInput.GetDeviceActions"/>.
    /// </summary>
    public abstract class DeviceAction : DependencyObject
    {
        public FrameworkElement? AssociatedObject { get; private set; }

        internal void Attach(UIElement host)
        {
            AssociatedObject = (FrameworkElement) host;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
