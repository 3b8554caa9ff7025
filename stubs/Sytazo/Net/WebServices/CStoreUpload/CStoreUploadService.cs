// Stand-in for Sytazo.Net.WebServices.CStoreUpload: posts a file as multipart form data to the
// policy's upload url; the key and type go with the policy's form fields.
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.Net.Http;
using Sytazo.Net.Http.HostBackup;

namespace Sytazo.Net.WebServices.CStoreUpload
{
    public class CStoreUploadService : WebService
    {
        public CStoreUploadService(IHttpRequestHostBackupFilter hostBackupFilter)
            : base(new WebServiceSettings { HostBackupFilter = hostBackupFilter })
        {
        }

        public Task<CStoreUploadFileResponse> UploadFileAsync(string filePath, CStoreUploadFileRequest request)
        {
            var fields = new Dictionary<string, string>(request.FormFields ?? new Dictionary<string, string>());
            if (!string.IsNullOrEmpty(request.Key))
            {
                fields["key"] = request.Key!;
            }

            fields["type"] = request.Type.ToString(CultureInfo.InvariantCulture);
            request.FormFields = fields;
            return UploadFileAsync<CStoreUploadFileResponse>(filePath, request, null, CancellationToken.None, "file");
        }
    }
}
