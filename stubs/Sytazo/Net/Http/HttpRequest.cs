// Stand-in for Sytazo.Net.Http: a request with its url, verb, headers and cookies. Properties marked
// [DataMember] travel as the query string of a GET.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Sytazo.Net.Http
{
    public class HttpRequest
    {
        public HttpRequest()
        {
            var attribute = GetType().GetCustomAttribute<RequestAttribute>();
            Method = attribute?.Method ?? RequestMethods.Get;
            Route = attribute?.Route ?? string.Empty;
        }

        /// <summary>
        /// Absolute, or relative to the host of the service that sends it; empty means the route.
        /// </summary>
        [JsonIgnore, IgnoreDataMember]
        public string? Url { get; set; }

        [JsonIgnore, IgnoreDataMember]
        public string Route { get; }

        [JsonIgnore, IgnoreDataMember]
        public RequestMethods Method { get; set; }

        [JsonIgnore, IgnoreDataMember]
        public WebHeaderCollection HeaderCollection { get; } = new();

        [JsonIgnore, IgnoreDataMember]
        public CookieCollection CookieCollection { get; } = new();

        /// <summary>
        /// The absolute url the sending service resolved against its host.
        /// </summary>
        internal string? ResolvedUrl { get; set; }

        public virtual string GetRequestUrl()
        {
            var url = ResolvedUrl ?? Url ?? Route;
            if (Method != RequestMethods.Get)
            {
                return url;
            }

            var query = string.Join("&", GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(p => (Member: p.GetCustomAttribute<DataMemberAttribute>(), Value: p.GetCustomAttribute<DataMemberAttribute>() is null ? null : p.GetValue(this)))
                .Where(x => x.Member is not null && x.Value is not null)
                .Select(x => $"{Uri.EscapeDataString(x.Member!.Name ?? string.Empty)}={Uri.EscapeDataString(FormatValue(x.Value!))}"));
            return query.Length == 0 ? url : url + (url.Contains('?') ? "&" : "?") + query;
        }

        private static string FormatValue(object value) => value switch
        {
            bool b => b ? "true" : "false",
            Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
            _ => Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty,
        };
    }
}
