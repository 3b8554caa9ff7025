// Stand-in for the language source dotnetCampus.Localizations generates from a project's language
// files. The repository ships no language files, so it holds no texts.
using System.Collections.Generic;
using System.Globalization;
using Sytazo.Windows.Localization;

namespace dotnetCampus.Localizations
{
    public class CsharpLanguageSource : ILanguageReader
    {
        public Dictionary<string, string> Read(CultureInfo culture) => new();
    }
}
