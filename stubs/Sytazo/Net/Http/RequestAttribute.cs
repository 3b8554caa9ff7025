// Stand-in for Sytazo.Net.Http: the route and verb of a request type, relative to the service host.
using System;

namespace Sytazo.Net.Http
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RequestAttribute : Attribute
    {
        public RequestAttribute(string route, RequestMethods method = RequestMethods.Get)
        {
            Route = route;
            Method = method;
        }

        public string Route { get; }

        public RequestMethods Method { get; }
    }
}
