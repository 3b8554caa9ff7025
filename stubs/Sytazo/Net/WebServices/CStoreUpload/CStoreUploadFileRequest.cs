// Stand-in for Sytazo.Net.WebServices.CStoreUpload: an upload to the file store, with its type and object key.
namespace Sytazo.Net.WebServices.CStoreUpload
{
    public class CStoreUploadFileRequest : UploadFileRequest
    {
        public int Type { get; set; }

        public string? Key { get; set; }
    }
}
