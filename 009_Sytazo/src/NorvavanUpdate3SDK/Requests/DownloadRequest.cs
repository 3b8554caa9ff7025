/*
 * Download request sent by POST to /v2/download with the identity fields, an excludeFreeze flag
 * and an updateType that defaults to 1.
 */
using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Requests
{
    [DataContract]
    [Request("/v2/download", RequestMethods.Post)]
    public class DownloadRequest : CommonRequest
    {
        [DataMember(Name = "excludeFreeze")]
        public bool ExcludeFreeze { get; set; }

        [DataMember(Name = "updateType")]
        public int UpdateType { get; set; } = 1;
    }
}
