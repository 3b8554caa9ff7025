/*
 * Update check against a fixed absolute download URL, which the constructor sets because the route
 * attribute is empty. The response derives from JsonResponse rather than CloudResponseBase, so
 * error_code is not read and cloud response filters skip it; data.softVersion becomes
 * SIAInfo.Version.
 */
using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.Update
{
    [DataContract]
    [Request("", RequestMethods.Get)]
    class CheckUpdateFromOfficialWebsiteRequest : JsonRequest
    {
        public CheckUpdateFromOfficialWebsiteRequest()
        {
            Url = "https://downloads.example/download/fromEdu?code=IxvaVex";
        }
    }


    [DataContract]
    public class CheckUpdateFromOfficialWebsiteResponse : JsonResponse
    {
        [DataMember(Name = "data")]
        public SIAInfo SIAInfo { get; set; }
    }

    [DataContract]
    public class SIAInfo
    {
        [DataMember(Name = "softVersion")]
        public string Version { get; set; } = string.Empty;
    }
}
