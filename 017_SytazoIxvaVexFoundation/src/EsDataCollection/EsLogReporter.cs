using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sytazo.DotNet.DataCollection;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Posts log data as a JSON array, with the data id in the X-Data-Id header, to the address in
    /// <see cref="EsReportConfiguration"/>. Only a reply code of 0 is a success; a failure is logged
    /// locally and returned as false, never thrown.
    /// </summary>
    internal class EsLogReporter : ILogReporter
    {
        private readonly WebService _webService;

        public EsLogReporter()
        {
            _webService = new WebService(new WebServiceSettings
            {
                ApiMonitorSetting = new ApiMonitorSettings { Enable = false }
            });
            _webService.AddRequestFilter(new BasicHttpRequestFilter(request =>
                request.HeaderCollection.Add("X-Data-Id", AppConfigurator.Of<EsReportConfiguration>().DataId)));
        }

        public Task<bool> ReportLogAsync(LogData data) => ReportLogAsync(new List<LogData> { data });

        public async Task<bool> ReportLogAsync(IList<LogData> data)
        {
            var request = new EsReportRequest(data) { Url = AppConfigurator.Of<EsReportConfiguration>().Url };
            var response = await _webService.PostAsync<EsReportResponse>(request).ConfigureAwait(false);
            if (!response.Success)
            {
                Log.Warn($"[Elasticsearch] Report Data Error; {(int)response.StatusCode} {response.Code} {response.Message}", response.Error);
            }

            return response.Success;
        }

        [Request("", RequestMethods.Post)]
        private class EsReportRequest : JsonRequest
        {
            private readonly IList<LogData> _data;

            public EsReportRequest(IList<LogData> data) => _data = data;

            public override byte[] GetRequestData() => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(_data));
        }

        [DataContract]
        private class EsReportResponse : JsonResponse
        {
            [DataMember(Name = "code")]
            public int Code { get; set; } = -1;

            [DataMember(Name = "message")]
            public string Message { get; set; } = string.Empty;

            public override bool IsSuccessBusiness => Code == 0;
        }
    }
}
