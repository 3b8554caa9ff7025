// Stand-in for Sytazo.Net.Http: a response whose JSON body fills its [DataMember] properties (Newtonsoft).
using System;
using System.Net;
using Newtonsoft.Json;

namespace Sytazo.Net.Http
{
    public class JsonResponse : HttpResponse
    {
        public JsonResponse()
        {
        }

        public JsonResponse(HttpStatusCode statusCode, Exception? error) : base(statusCode, error)
        {
        }

        protected override void ParseHtml(string html) => JsonConvert.PopulateObject(html, this);
    }
}
