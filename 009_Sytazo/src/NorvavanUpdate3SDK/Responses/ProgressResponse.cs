/*
 * Progress reply whose data payload is a ProgressDataResponse for the current action.
 */
namespace Sytazo.NorvavanUpdate3SDK.Responses
{
    public class ProgressResponse : CommonResponse<ProgressDataResponse>
    {
    }
}
