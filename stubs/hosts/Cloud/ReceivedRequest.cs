// Part of the cloud endpoints' replacement: one request it received, as tests read it.
using System.Collections.Specialized;

namespace Sytazo.IxvaVex.Hosts.Cloud;

/// <summary>
/// One request as the host received it.
/// </summary>
public record ReceivedRequest(string Method, string Path, NameValueCollection Query, NameValueCollection Headers,
    IReadOnlyDictionary<string, string> Cookies, byte[] Body)
{
    public string BodyText => System.Text.Encoding.UTF8.GetString(Body);
}
