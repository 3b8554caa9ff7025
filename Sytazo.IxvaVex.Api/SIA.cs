using Sytazo.Configurations;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.EsDataCollection;

namespace Sytazo.IxvaVex
{
    /// <summary>
    /// The program-wide services, published by the Foundation startup tasks. It lives in
    /// Sytazo.IxvaVex because Sytazo.IxvaVex.Api.SIA is a namespace (see Api/SIA/).
    /// </summary>
    public static class SIA
    {
        public static IAppInfo AppInfo { get; private set; } = null!;

        public static IAppPath Path { get; private set; } = null!;

        public static IAppConfigurator AppConfigurator { get; private set; } = null!;

        public static IInfoCollection Collection { get; private set; } = null!;

        public static IEsDataCollection CollectionEs { get; private set; } = null!;

        public static IAccountService Account { get; private set; } = null!;

        public static INotification Notification { get; private set; } = null!;

        public static void SetAppInfo(IAppInfo appInfo) => AppInfo = appInfo;

        public static void SetSIAPath(IAppPath path) => Path = path;

        public static void SetAppConfigurator(IAppConfigurator appConfigurator) => AppConfigurator = appConfigurator;

        public static void SetCollection(IInfoCollection collection) => Collection = collection;

        public static void SetCollectionEs(IEsDataCollection collectionEs) => CollectionEs = collectionEs;

        public static void SetAccountService(IAccountService account) => Account = account;

        public static void SetNotification(INotification notification) => Notification = notification;
    }
}
