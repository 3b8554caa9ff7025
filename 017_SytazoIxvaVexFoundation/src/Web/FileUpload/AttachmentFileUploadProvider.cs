/*
 * Uploads attachment files through the CStore flow in its base class. It supplies the upload
 * policy by calling the attachment policy endpoint without a token. IsTemporary goes into that
 * request, and the public UploadFile passes the current FileType.
 */
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.CStoreUpload;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Foundation.Web.FileUpload.Models;
using Sytazo.IxvaVex.Utils;
using System.Net.Http;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.Web.FileUpload
{
    /// <summary>
    /// 附件资源控制器
    /// </summary>
    public class AttachmentFileUploadProvider : CstoreFileUploadProvider
    {
        /// <summary>
        /// 是否为临时附件
        /// </summary>
        public bool IsTemporary { get; set; }

        /// <summary>
        /// 文件类型
        /// 这个参数我没找到文档，我仅按照原先加解密的传参设置，默认是2，我们改成文件上传了，所以默认0
        /// </summary>
        public UploadFileType FileType { get; set; } = UploadFileType.ResourceFile;

        /// <summary>
        /// 实例化一个附件资源上传文件
        /// </summary>
        public AttachmentFileUploadProvider(bool isTemporary)
        {
            // The property can be changed later; GetFileUploadInfoAsync reads it on each call, so
            // a change affects later uploads.
            IsTemporary = isTemporary;
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        public async Task<Response<string>> UploadFile(string filePath)
            => await UploadFile(filePath, FileType);

        /// <inheritdoc/>
        protected override async Task<CstoreFileUploadInfoResponse> GetFileUploadInfoAsync()
            => await SiaWebServiceFactory.ServiceWithoutToken.GetAsync<AttachmentFileUploadResponse>(new AttachmentFileUploadRequest(IsTemporary));
    }
}
