using System.Collections.Generic;
using System.Globalization;
using Sytazo.Windows.Localization;

namespace dotnetCampus.Localizations
{
    /// <summary>
    /// 多语言读取器
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("dotnetCampus.Localizations", "1.0.0")]
    public class CsharpLangReader : ILanguageReader
    {
        public CsharpLangReader(ICsharpLang csharpLang)
        {
            CsharpLang = csharpLang;
        }

        private ICsharpLang CsharpLang { get; }

        public Dictionary<string, string> Read(CultureInfo culture)
        {
            return CsharpLang.GetLang();
        }
    }
}
