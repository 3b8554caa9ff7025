// Stand-in for CefSharp.Handler.LifeSpanHandler: the base of browser life-span handlers.
namespace CefSharp.Handler
{
    public class LifeSpanHandler
    {
    }
}
