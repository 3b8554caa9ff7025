/*
 * Base for the SDK's JSON requests, adding the app key, version code and app name under the
 * members appKey, versionCode and appName.
 */
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Requests
{
    [DataContract]
    public class CommonRequest : Sytazo.Net.Http.JsonRequest
    {
        [DataMember(Name = "appKey")]
        public string AppKey { get; set; }

        [DataMember(Name = "versionCode")]
        public string VersionCode { get; set; }

        [DataMember(Name = "appName")]
        public string AppName { get; set; }
    }
}
