// Stand-in for Sytazo.Windows.Input.DeviceInputSource (the maker's WPF library).
using System.Windows;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Turns the raw input of an element into device-neutral input.
    /// </summary>
    public abstract class DeviceInputSource
    {
        public static readonly DependencyProperty CanRespondProperty = DependencyProperty.RegisterAttached(
            "CanRespond", typeof(bool), typeof(DeviceInputSource), new PropertyMetadata(true));

        protected DeviceInputSource(UIElement element) => Element = element;

        public UIElement Element { get; }

        /// <summary>
        /// The element positions are measured against; the source element when unset.
        /// </summary>
        public IInputElement? Container { get; set; }
    }
}
