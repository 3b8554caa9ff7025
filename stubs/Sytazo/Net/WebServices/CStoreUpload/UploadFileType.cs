// Stand-in for Sytazo.Net.WebServices.CStoreUpload: what kind of file the file store keeps.
namespace Sytazo.Net.WebServices.CStoreUpload
{
    public enum UploadFileType
    {
        ResourceFile = 0,
    }
}
