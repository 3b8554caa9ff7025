/*
 * Forms the registration request sent on a connection, carrying the caller's token beside the
 * usual request fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Sytazo.Udi.Service;

internal class UdiRegisterRequest : UdiServiceRequest
{
    /// <summary>
    /// Sets every required member itself, so a token alone builds it; each instance gets a fresh
    /// GUID Id, which Register matches against the reply.
    /// </summary>
    [SetsRequiredMembers]
    public UdiRegisterRequest(string token)
    {
        Request = "/v1/udi/service/register";
        Action = "POST";
        Id = Guid.NewGuid().ToString();
        Token = token;
        Version = 1;
    }

    public string Token { get; }

    public override string ToMessageString()
    {
        var sb = new StringBuilder();

        sb.Append($"{nameof(Request).ToLower()}: {Request}\n");
        sb.Append($"{nameof(Action).ToLower()}: {Action}\n");
        sb.Append($"{nameof(Data).ToLower()}: {Data}\n");
        sb.Append($"{nameof(Id).ToLower()}: {Id}\n");
        sb.Append($"{nameof(Token).ToLower()}: {Token}\n");
        sb.Append($"version: {Version}\n");

        return sb.ToString();
    }
}
