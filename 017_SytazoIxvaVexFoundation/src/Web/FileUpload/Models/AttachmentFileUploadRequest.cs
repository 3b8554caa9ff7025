/*
 * Request body for the attachment upload policy, sent by POST to the public policy path. Its one
 * field, serialized as "temporary", says whether the attachment is temporary.
 */
using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.FileUpload.Models
{
    /// <summary>
    /// 获取附件资源快速上传方案请求
    /// </summary>
    [Request("/api/v2/upload/attachment/public/policy", RequestMethods.Post)]
    [DataContract]
    class AttachmentFileUploadRequest : JsonRequest
    {
        /// <summary>
        /// 是否为临时附件
        /// </summary>
        [DataMember(Name = "temporary")]
        public bool IsTemporary { get; set; }

        public AttachmentFileUploadRequest(bool isTemporary)
        {
            IsTemporary = isTemporary;
        }
    }
}
