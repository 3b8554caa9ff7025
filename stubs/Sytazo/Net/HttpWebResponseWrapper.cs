// Stand-in for Sytazo.Net: the outcome of one attempt, handed to a host backup handler (which reads none of it).
namespace Sytazo.Net
{
    public class HttpWebResponseWrapper
    {
    }
}
