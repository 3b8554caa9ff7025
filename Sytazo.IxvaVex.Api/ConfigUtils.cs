using System;
using System.IO;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Where the program keeps its configuration file (%AppData%\company\product\Data\Configs.fkv,
    /// which the log upload attaches). It is read before any startup task has set the program's
    /// paths, so it depends on nothing else.
    /// </summary>
    public static class ConfigUtils
    {
        public static string GetConfigFilePath()
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Sytazo", "IxvaVex", "Data", "Configs.fkv");
    }
}
