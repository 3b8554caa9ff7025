// Stand-in for Sytazo.Windows.Localization: looks a key up in the current culture, then the
// default one, through the sources in the order they were added; an unknown key reads as itself.
using System.Collections.Generic;
using System.Globalization;

namespace Sytazo.Windows.Localization
{
    public static class Lang
    {
        public static IList<ILanguageReader> Sources { get; } = new List<ILanguageReader>();

        public static CultureInfo Default { get; set; } = CultureInfo.InvariantCulture;

        public static CultureInfo Current { get; set; } = CultureInfo.CurrentUICulture;

        public static string Get(string key, params object[] args)
        {
            foreach (var culture in new[] { Current, Default })
            {
                foreach (var source in Sources)
                {
                    if (source.Read(culture).TryGetValue(key, out var text))
                    {
                        return args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
                    }
                }
            }

            return key;
        }
    }
}
