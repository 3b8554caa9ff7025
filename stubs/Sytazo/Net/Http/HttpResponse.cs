// Stand-in for Sytazo.Net.Http: the outcome of a request; the body is handed to ParseHtml.
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Sytazo.Net.Http
{
    public class HttpResponse
    {
        public HttpResponse()
        {
        }

        public HttpResponse(HttpStatusCode statusCode, Exception? error)
        {
            StatusCode = statusCode;
            Error = error;
        }

        [JsonIgnore, IgnoreDataMember]
        public HttpStatusCode StatusCode { get; set; }

        [JsonIgnore, IgnoreDataMember]
        public Exception? Error { get; set; }

        [JsonIgnore, IgnoreDataMember]
        public string? Url { get; set; }

        [JsonIgnore, IgnoreDataMember]
        public string? Html { get; set; }

        [JsonIgnore, IgnoreDataMember]
        public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode <= 299;

        [JsonIgnore, IgnoreDataMember]
        public virtual bool IsSuccessBusiness => Error == null;

        [JsonIgnore, IgnoreDataMember]
        public bool Success => IsSuccessStatusCode && Error == null && IsSuccessBusiness;

        protected virtual void ParseHtml(string html)
        {
        }

        internal void Parse(string html) => ParseHtml(html);

        /// <summary>
        /// Copies every settable property of <paramref name="source"/> that this type also has.
        /// </summary>
        protected void SelfAssignment(object source)
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                         .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
                                     && p.DeclaringType!.IsInstanceOfType(source)))
            {
                property.SetValue(this, property.GetValue(source));
            }
        }
    }
}
