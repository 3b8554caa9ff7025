namespace Sytazo.IxvaVex.Api.StartupTaskFramework.CommandLines
{
    /// <summary>
    /// How the program was started: by the user or the system, or by the updater restarting it.
    /// </summary>
    public enum StartMode
    {
        Startup,
        OTARestart,
    }
}
