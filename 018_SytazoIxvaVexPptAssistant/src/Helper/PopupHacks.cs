using System.Reflection;
using System.Windows;

namespace Sytazo.IxvaVex.PptAssistant.Helper;

internal static class PopupHacks
{
    /// <summary>
    /// With "menus open to the left" set in Windows (tablet PCs), WPF popups open on the wrong side
    /// of their target. Clearing SystemParameters' cached MenuDropAlignment makes them open as
    /// placed.
    /// </summary>
    public static void DisableSystemMenuPopupAlignment()
    {
        if (!SystemParameters.MenuDropAlignment)
        {
            return;
        }

        typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static)
            ?.SetValue(null, false);
    }
}
