namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The folders the program works in.
    /// </summary>
    public interface IAppPath
    {
        string ApplicationDataFolder { get; }

        string ApplicationStartupPath { get; }

        string AppdataDependencyFolder { get; }

        string GetTempFolder();

        /// <summary>
        /// The folder that holds the configuration file (see <see cref="ConfigUtils"/>).
        /// </summary>
        string GetConfigFilePath();
    }
}
