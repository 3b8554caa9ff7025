using System.Windows;

// NorvavanToolTip's default style is in Themes/Generic.xaml (at the project root, where WPF looks for it).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
