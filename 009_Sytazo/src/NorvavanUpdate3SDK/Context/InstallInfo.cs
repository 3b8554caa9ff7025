namespace Sytazo.NorvavanUpdate3SDK.Context
{
    /// <summary>
    /// Caller-facing install options. NorvavanUpdate3 copies them onto an InstallRequest.
    /// </summary>
    public class InstallInfo
    {
        /// <summary>
        /// Must be non-empty, or the install call throws ArgumentNullException.
        /// </summary>
        public string InstallPath { get; set; }
        public string ResourceTag { get; set; }
        public bool ExcludeFreeze { get; set; }
        public bool SilentInstall { get; set; } = true;
        public string InstallParam { get; set; }
        /// <summary>
        /// Defaults to Manual and is sent to the service as its integer value.
        /// </summary>
        public UpdateType UpdateType { get; set; } = UpdateType.Manual;
    }
}
