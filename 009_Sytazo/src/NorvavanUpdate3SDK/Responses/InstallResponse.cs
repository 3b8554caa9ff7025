/*
 * Install reply whose data payload is a DataResponse package description.
 */
namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    public class InstallResponse : CommonResponse<DataResponse>
    {
    }
}
