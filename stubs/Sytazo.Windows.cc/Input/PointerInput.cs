// Stand-in for Sytazo.Windows.Input.PointerInput (the maker's WPF library).
using System.Windows;
using System.Windows.Input;

namespace Sytazo.Windows.Input
{
    /// <summary>
    /// Pointer capture helpers.
    /// </summary>
    public static class PointerInput
    {
        public static bool IsDeviceCaptured(UIElement element) =>
            element.IsMouseCaptured || element.IsStylusCaptured || element.AreAnyTouchesCaptured;

        public static bool IsDeviceCaptured(UIElement3D element) =>
            element.IsMouseCaptured || element.IsStylusCaptured || element.AreAnyTouchesCaptured;
    }
}
