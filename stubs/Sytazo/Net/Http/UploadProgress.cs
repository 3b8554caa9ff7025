// Stand-in for Sytazo.Net.Http: the progress an upload reports (its callers read none of it).
namespace Sytazo.Net.Http
{
    public class UploadProgress
    {
    }
}
