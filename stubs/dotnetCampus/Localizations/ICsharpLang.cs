// Stand-in for the code dotnetCampus.Localizations generates from a project's language files.
using System.Collections.Generic;

namespace dotnetCampus.Localizations
{
    public interface ICsharpLang
    {
        Dictionary<string, string> GetLang();
    }
}
