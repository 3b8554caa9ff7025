using System;
using System.IO;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Roaming data under %AppData%\family\product, configuration in its Data folder (as
    /// <see cref="ConfigUtils"/>), temporary files under %TEMP%\family\product.
    /// </summary>
    public class SIAPath : IAppPath
    {
        private readonly string _productFamily;
        private readonly string _productName;

        public SIAPath(string productFamily, string productName)
        {
            _productFamily = productFamily;
            _productName = productName;
        }

        public string ApplicationDataFolder
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _productFamily, _productName);

        public string ApplicationStartupPath => AppContext.BaseDirectory;

        public string AppdataDependencyFolder => Path.Combine(ApplicationDataFolder, "Dependency");

        public string GetTempFolder()
            => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), _productFamily, _productName)).FullName;

        public string GetConfigFilePath() => Path.Combine(ApplicationDataFolder, "Data");
    }
}
