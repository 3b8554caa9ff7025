/*
 * Subscribe message from the hub, built only by Parse through the internal dictionary constructor
 * and raised by UdiService as ServiceSubscribed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Sytazo.Udi.Service;

public class UdiServiceSubscribe : UdiServiceMessage
{
    public required string Subscribe { get; set; }
    public required string Id { get; set; }

    /// <summary>
    /// Both the subscribe and id keys must be present or the constructor throws, which Parse turns
    /// into a null result.
    /// </summary>
    [SetsRequiredMembers]
    internal UdiServiceSubscribe(Dictionary<string, string> dic)
    {
        if (dic.TryGetValue("subscribe", out string? subscribe))
        {
            Subscribe = subscribe;
        }
        if (dic.TryGetValue("id", out string? id))
        {
            Id = id;
        }

        if (Subscribe is null)
        {
            throw new ArgumentException("Parse failed, Subscribe must not be null.");
        }

        if (Id is null)
        {
            throw new ArgumentException("Parse failed, Id must not be null.");
        }
    }

    public override string ToMessageString()
    {
        var sb = new StringBuilder();

        sb.Append($"{nameof(Subscribe).ToLower()}: {Subscribe}\n");
        sb.Append($"{nameof(Id).ToLower()}: {Id}\n");

        return sb.ToString();
    }
}
