// Stand-in for Sytazo.Paint.Framework.Settings.BoardSettingExtensions (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework.Settings
{
    public static class BoardSettingExtensions
    {
        /// <summary>
        /// The settings of the board the element is on.
        /// </summary>
        public static T GetSettings<T>(DependencyObject element) where T : BoardSettings, new() =>
            BoardSettingsExtensions.GetSettings<T>(element);
    }
}
