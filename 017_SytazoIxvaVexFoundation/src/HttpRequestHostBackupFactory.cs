/*
 * Supplies the host backup filter for web services: a filter assigned to the static
 * NorvavanNoteHostBackupDispatcher wins, and otherwise a new default filter is built on each call.
 * BuildSettingsWithHostBackup reads the filter when the settings are built, so a dispatcher
 * assigned later does not reach services already constructed. The explicit interface members
 * forward to the static ones.
 */
using Sytazo.Net.Http.HostBackup;
using Sytazo.Net.WebServices;
using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.Foundation
{
    public class HttpRequestHostBackupFactory : IHttpRequestHostBackupFactory
    {
        public static IHttpRequestHostBackupFilter? NorvavanNoteHostBackupDispatcher { private get; set; }

        public static IHttpRequestHostBackupFilter GetBackupFilter()
        {
            if (NorvavanNoteHostBackupDispatcher is not null)
            {
                return NorvavanNoteHostBackupDispatcher;
            }
            return new DefaultHttpRequestHostBackupFilter();
        }

        public static WebServiceSettings BuildSettingsWithHostBackup()
        {
            var settings = new WebServiceSettings()
            {
                HostBackupFilter = GetBackupFilter()
            };
            return settings;
        }

        WebServiceSettings IHttpRequestHostBackupFactory.BuildSettingsWithHostBackup()
        {
            return BuildSettingsWithHostBackup();
        }

        IHttpRequestHostBackupFilter IHttpRequestHostBackupFactory.GetBackupFilter()
        {
            return GetBackupFilter();
        }
    }
}
