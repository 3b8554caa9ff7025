// Stand-in for Sytazo.Net.Http: the reply of the file store to an upload, {code, message, downloadUrl}.
using System.Runtime.Serialization;

namespace Sytazo.Net.Http
{
    [DataContract]
    public class CStoreUploadFileResponse : JsonResponse
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; } = string.Empty;

        [DataMember(Name = "downloadUrl")]
        public string DownloadUrl { get; set; } = string.Empty;

        public override bool IsSuccessBusiness => Code == 0 && Error == null;
    }
}
