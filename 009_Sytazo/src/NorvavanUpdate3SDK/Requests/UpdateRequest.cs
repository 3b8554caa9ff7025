/*
 * Update query sent by GET to /v2/update; UpdateService fills only the identity fields, so
 * ResourceTag stays null and UpdateType stays 1.
 */
using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Requests
{
    [DataContract]
    [Request("/v2/update", RequestMethods.Get)]
    public class UpdateRequest : CommonRequest
    {
        [DataMember(Name = "resourceTag")]
        public string ResourceTag { get; set; }

        [DataMember(Name = "updateType")]
        public int UpdateType { get; set; } = 1;
    }
}
