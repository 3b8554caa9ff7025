/*
 * Payload of update, download and install responses, describing a target package. It holds source
 * and destination version codes, download and query URLs, the file's MD5 and size, freeze and
 * force-update flags, a MAC string and a version description. Each property binds to the
 * camel-case JSON name given in its DataMember attribute.
 */
using System.Runtime.Serialization;

namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    [DataContract]
    public class DataResponse : Sytazo.Net.Http.JsonResponse
    {
        [DataMember(Name = "delta")]
        public string Delta { get; set; }

        [DataMember(Name = "downloadUrl")]
        public string DownloadUrl { get; set; }

        [DataMember(Name = "dstVersionCode")]
        public string DstVersionCode { get; set; }

        [DataMember(Name = "fileMd5")]
        public string FileMD5 { get; set; }

        [DataMember(Name = "fileSize")]
        public int FileSize { get; set; }

        [DataMember(Name = "hasFreeze")]
        public bool HasFreeze { get; set; }

        [DataMember(Name = "isForceUpdate")]
        public bool IsForceUpdate { get; set; }

        [DataMember(Name = "mac")]
        public string MAC { get; set; }

        [DataMember(Name = "queryUrl")]
        public string QueryUrl { get; set; }

        [DataMember(Name = "srcVersionCode")]
        public string SrcVersionCode { get; set; }

        [DataMember(Name = "versionDesc")]
        public string VersionDesc { get; set; }
    }
}
