/*
 * Sends LogData records as a JSON array over HTTP POST to a reporting endpoint. The constructor
 * builds one WebService with API monitoring turned off and a filter that adds the app id as a
 * header. Both ReportLogAsync overloads wrap their input in an EsDataRequest, post it, log a
 * failure through the adapter, and return whether the response code was zero.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.Net.Http;
using Sytazo.Net.WebServices;
using Newtonsoft.Json;

namespace Sytazo.DotNet.DataCollection.LogReporter.NorvavanReporter
{
    class NorvavanLogReporter : ILogReporter
    {
        private readonly string _url;
        private readonly WebService _webService;
        private readonly ILogAdapter _logger;

        /// <inheritdoc />
        public NorvavanLogReporter(string appId, string url, ILogAdapter logger)
        {
            // A blank url falls back to a built-in default endpoint.
            if (string.IsNullOrWhiteSpace(url))
            {
                url = "https://report.example/grail/api/report/raw";
            }

            _url = url;
            _logger = logger;
            _webService = new WebService(new WebServiceSettings()
            {
                ApiMonitorSetting = new ApiMonitorSettings()
                {
                    Enable = false
                }
            });

            // The header is added to every request this WebService sends and carries the appId
            // given at construction.
            _webService.AddRequestFilter(new BasicHttpRequestFilter(request =>
            {
                request.HeaderCollection.Add("X-Data-Id", appId);
            }));
        }

        public async Task<bool> ReportLogAsync(LogData data)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's synchronization
            // context.
            var response = await _webService.PostAsync<EsDataResponse>(new EsDataRequest(_url, data))
                .ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                _logger.LogError(response.Error, $"[Elasticsearch] Report Data Error; {response.Message}");
            }

            return response.IsSuccess;
        }

        public async Task<bool> ReportLogAsync(IList<LogData> data)
        {
            var response = await _webService.PostAsync<EsDataResponse>(new EsDataRequest(_url, data))
                .ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                _logger.LogError(response.Error, $"[Elasticsearch] Report Data Error; {response.Message}");
            }

            return response.IsSuccess;
        }
    }

    [Request("", RequestMethods.Post)]
    [DataContract]
    class EsDataRequest : JsonRequest
    {
        private IList<LogData> LogData { get; }

        public EsDataRequest(string url, LogData logData)
        {
            if (logData == null)
            {
                throw new System.ArgumentNullException(nameof(logData));
            }

            // A single record is wrapped in a one-element list, so the body is always a JSON
            // array.
            LogData = new List<LogData>() { logData };
            Url = url;
        }

        public EsDataRequest(string url, IList<LogData> logData)
        {
            if (logData == null)
            {
                throw new System.ArgumentNullException(nameof(logData));
            }

            LogData = logData;
            Url = url;
        }

        [DataMember(Name = "EsData")]
        public IList<LogData> EsDataList => LogData;

        public override byte[] GetRequestData()
        {
            // The list itself is serialized, so the body is a bare array and not an object keyed
            // by the EsData member name.
            string json = JsonConvert.SerializeObject(EsDataList);
            return Encoding.UTF8.GetBytes(json);
        }
    }

    [DataContract]
    class EsDataResponse : JsonResponse
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        /// <summary>
        /// Only code 0 counts as success; any other code makes the reporter log Message.
        /// </summary>
        public bool IsSuccess => Code == 0;

        [DataMember(Name = "message")] public string Message { get; set; } = "";
    }
}
