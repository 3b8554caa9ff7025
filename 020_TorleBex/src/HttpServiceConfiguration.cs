/*
 * Holds the init-only settings read by HttpServiceBase: a logger, a base host, a
 * server-certificate bypass flag, and cookies and headers added to requests.
 */
using System.Collections.Generic;

namespace TorleBex
{
    public class HttpServiceConfiguration
    {
        public IVelsatecAiLogger? Logger { get; init; }

        public Uri? Host { get; init; }

        public bool IsServerCertificateDisabled { get; init; }

        public Dictionary<string, string> Cookies { get; init; } = new();

        public Dictionary<string, string> Headers { get; init; } = new();
    }
}
