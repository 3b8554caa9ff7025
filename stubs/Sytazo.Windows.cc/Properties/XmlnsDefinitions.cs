// Stand-in for the XAML namespace of the maker's WPF library (Sytazo.Windows.cc).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.sytazo.com/idesktop/2020/xaml", "Sytazo.Windows.Controls")]
