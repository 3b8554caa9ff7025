namespace Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines
{
    /// <summary>
    /// The program's command-line options: "-StartMode OTARestart -Pid 1234".
    /// </summary>
    public class Options
    {
        public StartMode StartMode { get; set; }

        /// <summary>
        /// The process to wait for before an update restart goes on.
        /// </summary>
        public string? Pid { get; set; }
    }
}
