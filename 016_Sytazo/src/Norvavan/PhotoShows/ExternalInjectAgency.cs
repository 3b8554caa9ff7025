using Sytazo.Configurations;
using Sytazo.Net.WebServices;
using Sytazo.Net.WebServices.EventReport;
using Sytazo.Norvavan.PhotoShows.Api;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 外部注入的服务
    /// </summary>
    public class ExternalInjectAgency
    {
        public ExternalInjectAgency(string cachePhotosTempFolder, WebServiceSettings webServiceSettings, IEventReporter eventReporter,
            IAppConfigurator appConfigurator, string appdataDependencyFolder, INetworkPenetrationDownloadHandler networkPenetrationDownloadHandler)
        {
            CachePhotosTempFolder = cachePhotosTempFolder;
            WebServiceSettings = webServiceSettings;
            EventReporter = eventReporter;
            AppConfigurator = appConfigurator;
            AppdataDependencyFolder = appdataDependencyFolder;
            NetworkPenetrationDownloadHandler = networkPenetrationDownloadHandler;
        }

        public string CachePhotosTempFolder { get; }

        public WebServiceSettings WebServiceSettings { get; }

        public IEventReporter EventReporter { get; }

        public IAppConfigurator AppConfigurator { get; }

        public string AppdataDependencyFolder { get; }

        public INetworkPenetrationDownloadHandler NetworkPenetrationDownloadHandler { get; }
    }
}
