// Stand-in for Sytazo.Net.Http: a JSON response read from the body as it is.
namespace Sytazo.Net.Http
{
    public abstract class RawDataHttpJsonResponse : HttpJsonResponse
    {
        public virtual bool IsSuccessBusiness => Error == null && (int)StatusCode is >= 200 and < 300;
    }
}
