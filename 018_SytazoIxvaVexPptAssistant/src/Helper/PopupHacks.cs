using System.Reflection;
using System.Windows;

namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class PopupHacks
{
    private static readonly FieldInfo? MenuDropAlignmentField =
        typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>
    /// With "menus open to the left" set in Windows (tablet PCs), WPF popups open on the wrong side
    /// of their target. Overwriting SystemParameters' cached MenuDropAlignment, now and whenever the
    /// system parameters are re-read, makes them open as placed.
    /// </summary>
    public static void DisableSystemMenuPopupAlignment()
    {
        ResetMenuDropAlignment();
        SystemParameters.StaticPropertyChanged += (_, _) => ResetMenuDropAlignment();
    }

    private static void ResetMenuDropAlignment()
    {
        // Reading the property first fills the cache that the field then overrides.
        if (SystemParameters.MenuDropAlignment)
        {
            MenuDropAlignmentField?.SetValue(null, false);
        }
    }
}
