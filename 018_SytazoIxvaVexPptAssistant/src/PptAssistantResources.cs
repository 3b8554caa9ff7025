using System.Windows;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// The easings, text styles and list templates the assistant's XAML looks up by key. The program
/// has no App.xaml, so they are merged into the application's resources once, before any window
/// of the assistant is built.
/// </summary>
internal static class PptAssistantResources
{
    private static readonly Uri Source = new("pack://application:,,,/Sia.PptAssistant;component/src/UI/PptAssistantResources.xaml");

    private static bool _isLoaded;

    public static void Load()
    {
        if (_isLoaded || Application.Current == null)
        {
            return;
        }

        _isLoaded = true;
        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = Source });
    }
}
