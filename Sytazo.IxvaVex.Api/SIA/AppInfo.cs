namespace Sytazo.IxvaVex.Api.SIA
{
    /// <summary>
    /// The published app info (<see cref="global::Sytazo.IxvaVex.SIA.AppInfo"/>), for files that
    /// import this namespace.
    /// </summary>
    public static class AppInfo
    {
        public static string Version => global::Sytazo.IxvaVex.SIA.AppInfo.Version;

        public static string ProductName => global::Sytazo.IxvaVex.SIA.AppInfo.ProductName;

        public static string Company => global::Sytazo.IxvaVex.SIA.AppInfo.Company;
    }
}
