// Stand-in for Sytazo.Windows.Localization: a source of texts for a culture.
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.Localization
{
    public interface ILanguageReader
    {
        Dictionary<string, string> Read(CultureInfo culture);
    }
}
