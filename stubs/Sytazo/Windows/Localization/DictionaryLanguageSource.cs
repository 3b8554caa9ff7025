// Stand-in for Sytazo.Windows.Localization: texts held in memory, one dictionary per culture.
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.Localization
{
    public class DictionaryLanguageSource : ILanguageReader
    {
        private readonly Dictionary<CultureInfo, Dictionary<string, string>> _languages = new();

        public Dictionary<string, string> this[CultureInfo culture]
        {
            get => Read(culture);
            set => _languages[culture] = value;
        }

        public Dictionary<string, string> Read(CultureInfo culture)
            => _languages.TryGetValue(culture, out var texts) ? texts : new Dictionary<string, string>();
    }
}
