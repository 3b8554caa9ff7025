/*
 * Base class for uploading a file under a policy that the subclass fetches. One path fetches the
 * policies, picks a single entry, uploads with CStoreUploadService and returns the download URL or
 * the failure code. The other path returns the policy list, so a caller can pass it to the second
 * UploadFile overload, which tries each entry in turn.
 */
using Sytazo.Net.Http;
using Sytazo.Net.WebServices.CStoreUpload;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Foundation.Web.FileUpload.Models;
using Sytazo.IxvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Foundation.Web.FileUpload
{
    /// <summary>
    /// Cstore 文件上传制器
    /// </summary>
    public abstract class CstoreFileUploadProvider
    {
        /// <summary>
        /// 获取文件上传地址信息
        /// </summary>
        protected abstract Task<CstoreFileUploadInfoResponse> GetFileUploadInfoAsync();

        /// <summary>
        /// The code, message and HTTP status of a failed policy fetch or upload are copied into the
        /// returned Response; on success the data is the download URL with code 0.
        /// </summary>
        protected async Task<Response<string>> UploadFile(string filePath, UploadFileType fileType)
        {
            // 这里基本上是获取上传方案和临时策略信息，大概率不是 null，所以就不根据上传方案是否成功 new 下结果啥的了
            var fileUploadPolicyResponse = await GetFileUploadInfoAsync().ConfigureAwait(false);

            if (!fileUploadPolicyResponse.Success || fileUploadPolicyResponse.FileUploadInfo == null)
                return new Response<string>(false, fileUploadPolicyResponse.Code, fileUploadPolicyResponse.Message,
                                            string.Empty, fileUploadPolicyResponse.IsSuccessStatusCode);

            // 取优先级最高的策略
            var policyEntry = fileUploadPolicyResponse.FileUploadInfo.PolicyList.OrderBy(item => item.Priority).First();

            // policyEntry is the entry with the smallest Priority number, since OrderBy sorts
            // ascending; an empty PolicyList makes First throw InvalidOperationException before
            // this point. Key holds only the file name, without its folder.
            var uploadFileRequest = new CStoreUploadFileRequest
            {
                Type = (int)fileType,
                FormFields = policyEntry.FormFields,
                HeaderFields = policyEntry.HeaderFields, // 上传文件阿里云 oss 的时候需要额外添加的参数
                Url = policyEntry.UploadUrl,
                Key = Path.GetFileName(filePath)
            };

            // A new upload service with the backup-host filter is created for each upload.
            var uploadFileResponse =
                await new CStoreUploadService(HttpRequestHostBackupFactory.GetBackupFilter())
                      .UploadFileAsync(filePath, uploadFileRequest)
                      .ConfigureAwait(false);

            if (uploadFileResponse.Success)
                return new Response<string>(true, 0, "success", uploadFileResponse.DownloadUrl, true);

            return new Response<string>(false, uploadFileResponse.Code, uploadFileResponse.Message,
                                        string.Empty, uploadFileResponse.IsSuccessStatusCode);
        }

        protected async Task<Response<IList<PolicyEntry>>> GetFileUploadPolicyEntries()
        {
            // 这里基本上是获取上传方案和临时策略信息，大概率不是 null，所以就不根据上传方案是否成功 new 下结果啥的了
            var result = await GetFileUploadInfoAsync();
            // When the response has no upload info, an empty list is returned instead of null, so
            // callers can enumerate the result directly.
            return result.ToResponse(result.FileUploadInfo != null ? result.FileUploadInfo.PolicyList : new List<PolicyEntry>());
        }

        /// <summary>
        /// Entries are tried in list order, not by Priority, and the first successful response is
        /// returned. If every entry fails, the last failure is returned; an empty list yields a
        /// constructed response with code -1. A null list throws ArgumentNullException.
        /// </summary>
        protected async Task<CStoreUploadFileResponse> UploadFile(IList<PolicyEntry> entries, string filePath, string fileHash, System.Threading.CancellationToken token)
        {
            if (entries == null)
                throw new ArgumentNullException(nameof(entries));

            CStoreUploadFileResponse uploadFileResponse = null;
            foreach (var policyEntry in entries)
            {
                var uploadFileRequest = new CStoreUploadFileRequest
                {
                    FormFields = policyEntry.FormFields,
                    HeaderFields = policyEntry.HeaderFields, // 上传文件阿里云 oss 的时候需要额外添加的参数
                    Url = policyEntry.UploadUrl,
                    Hash = fileHash,
                };

                // Unlike the single-entry overload, this request carries the file hash but no type
                // or key, and it goes through the token-less service.
                uploadFileResponse = await SiaWebServiceFactory.ServiceWithoutToken.UploadFileAsync<CStoreUploadFileResponse>(filePath, uploadFileRequest, new Progress<UploadProgress>(), token, "file");

                if (uploadFileResponse.Success)
                    return uploadFileResponse;
            }
            return uploadFileResponse ?? new CStoreUploadFileResponse() { Code = -1, Message = "没有合适的策略进行上传" };
        }
    }
}
