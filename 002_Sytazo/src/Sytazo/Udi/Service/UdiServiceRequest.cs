/*
 * Request message used both ways: parsed from the hub and raised through ServiceRequested, or
 * built by callers, and the base of the registration request. MakeResponse ties a reply to it
 * through its Id.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Sytazo.Udi.Service;

public class UdiServiceRequest : UdiServiceMessage
{
    public required string Request { get; set; }

    public required string Action { get; set; }

    public required string Id { get; set; }

    public required int Version { get; set; }

    public string? Data { get; set; }

    public UdiServiceRequest()
    {
    }

    /// <summary>
    /// Fills fields from the parsed keys, then rejects a message lacking request, action or id; a
    /// missing or non-integer version stays 0 and data stays null.
    /// </summary>
    [SetsRequiredMembers]
    internal UdiServiceRequest(Dictionary<string, string> dic)
    {
        if (dic.TryGetValue("request", out string? request)) {
            Request = request;
        }
        if (dic.TryGetValue("action", out string? action)) {
            Action = action;
        }
        if (dic.TryGetValue("data", out string? data)) {
            Data = data;
        }
        if (dic.TryGetValue("id", out string? id)) {
            Id = id;
        }
        if (dic.TryGetValue("version", out string? versionStr) && int.TryParse(versionStr, out int version)) {
            Version = version;
        }

        if (Request is null)
        {
            throw new ArgumentException("Parse failed, Request must not be null.");
        }

        if (Action is null)
        {
            throw new ArgumentException("Parse failed, Action must not be null.");
        }

        if (Id is null)
        {
            throw new ArgumentException("Parse failed, Id must not be null.");
        }
    }

    /// <summary>
    /// A null Data still writes a "data: " line, which parses back as an empty string.
    /// </summary>
    public override string ToMessageString()
    {
        var sb = new StringBuilder();

        sb.Append($"{nameof(Request).ToLower()}: {Request}\n");
        sb.Append($"{nameof(Action).ToLower()}: {Action}\n");
        sb.Append($"{nameof(Data).ToLower()}: {Data}\n");
        sb.Append($"{nameof(Id).ToLower()}: {Id}\n");
        sb.Append($"{nameof(Version).ToLower()}: {Version}\n");

        return sb.ToString();
    }

    /// <summary>
    /// The reply's Response carries this request's Id, the same match Register applies to its own
    /// registration reply.
    /// </summary>
    public UdiServiceResponse MakeResponse(string data, int version = 1, int code = 200)
    {
        return new UdiServiceResponse
        {
            Response = Id,
            Version = version,
            Code = code,
            Data = data
        };
    }
}
