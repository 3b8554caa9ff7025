/*
 * Supplies the client properties attached to reported data: the version string from AppInfo, a
 * numeric version fixed at 0, and Device.DeviceCodeMd5 as the machine id.
 */
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.Net.Http;
using Sytazo.IxvaVex.Api.GuardConfigurations;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Api.TransferFunctions;
using System;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    class ElasticSearchPropertiesProvider : IElasticSearchPropertiesProvider
    {
        public string ClientVersion => AppInfo.Version;

        public long ClientVersionValue => 0;

        public string MacId => Device.DeviceCodeMd5;
    }
}
