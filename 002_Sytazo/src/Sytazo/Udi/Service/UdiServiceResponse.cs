/*
 * Reply message, parsed when a message has a response key and no request key, or built by callers,
 * for example through MakeResponse, and sent with UdiService.Response.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Sytazo.Udi.Service;

public class UdiServiceResponse : UdiServiceMessage
{
    public required string Response { get; set; }
    public required int Version { get; set; }
    public required int Code { get; set; }
    public string? Data { get; set; }

    public UdiServiceResponse()
    {
    }

    /// <summary>
    /// A missing or non-numeric code leaves Code at 0, as does a literal "code: 0", and all three
    /// are rejected, as is a missing response key; version falls back to 0 and data to null.
    /// </summary>
    [SetsRequiredMembers]
    internal UdiServiceResponse(Dictionary<string, string> dic)
    {
        if (dic.TryGetValue("response", out string? response))
        {
            Response = response;
        }
        if (dic.TryGetValue("data", out string? data))
        {
            Data = data;
        }
        if (dic.TryGetValue("code", out string? codeStr) && int.TryParse(codeStr, out int code))
        {
            Code = code;
        }
        if (dic.TryGetValue("version", out string? versionStr) && int.TryParse(versionStr, out int version))
        {
            Version = version;
        }

        if (Response is null)
        {
            throw new ArgumentException("Parse failed, Response must not be null.");
        }

        if (Code == 0)
        {
            throw new ArgumentException("Parse failed, Code must not be null.");
        }
    }

    /// <summary>
    /// Lines go out as response, data, code, version; a null Data writes an empty data value.
    /// </summary>
    public override string ToMessageString()
    {
        var sb = new StringBuilder();

        sb.Append($"{nameof(Response).ToLower()}: {Response}\n");
        sb.Append($"{nameof(Data).ToLower()}: {Data}\n");
        sb.Append($"{nameof(Code).ToLower()}: {Code}\n");
        sb.Append($"{nameof(Version).ToLower()}: {Version}\n");

        return sb.ToString();
    }
}
