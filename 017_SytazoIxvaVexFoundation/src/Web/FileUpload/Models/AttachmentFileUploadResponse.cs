using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.FileUpload.Models
{
    /// <summary>
    /// 附近资源文件快速上传查询返回结果
    /// </summary>
    [DataContract]
    class AttachmentFileUploadResponse : CstoreFileUploadInfoResponse
    {
    }
}
