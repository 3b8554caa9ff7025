using Sytazo.Net.Http;
using System.Runtime.Serialization;

namespace Sytazo.IxvaVex.Foundation.Web.FileUpload.Models
{
    /// <summary>
    /// 获取文件快速上传方案返回结果
    /// </summary>
    [DataContract]
    public class CstoreFileUploadInfoResponse : CloudResponseBase
    {
        /// <summary>
        /// 文件上传信息
        /// </summary>
        [DataMember(Name = "Data")]
        public FileUploadInfo FileUploadInfo { get; set; }
    }
}
