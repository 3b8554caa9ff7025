/*
 * Progress query sent by GET to /v2/progress carrying only the identity fields.
 */
using Sytazo.Net.Http;

namespace Sytazo.NorvavanUpdate3SDK.Requests
{
    [Request("/v2/progress", RequestMethods.Get)]
    public class ProgressRequest : CommonRequest
    {
    }
}
