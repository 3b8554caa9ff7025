using System.Windows;

// FallbackElementView's and ContentSelectionBox's default styles are in Themes/Generic.xaml (at the project root, where WPF looks for them).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
