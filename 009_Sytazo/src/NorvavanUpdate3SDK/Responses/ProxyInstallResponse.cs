/*
 * Proxy install reply read directly, without the code and data envelope: a freeze flag, a MAC
 * string and the destination install path.
 */
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    public class ProxyInstallResponse : Sytazo.Net.Http.JsonResponse
    {
        [DataMember(Name = "hasFreeze")]
        public bool HasFreeze { get; set; }

        [DataMember(Name = "mac")]
        public string MAC { get; set; }

        [DataMember(Name = "dstInstallPath")]
        public string AfterInstallPath { get; set; }
    }
}
