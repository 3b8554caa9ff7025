/*
 * Unsubscribe message, created only by Parse when a message has an unsubscribe key and none of
 * request, response or subscribe; UdiService raises it as ServiceUnsubscribed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Sytazo.Udi.Service;

public class UdiServiceUnsubscribe : UdiServiceMessage
{
    public required string Unsubscribe { get; set; }
    public required string Id { get; set; }

    /// <summary>
    /// Throws unless both the unsubscribe and id keys are present; Parse catches this and returns
    /// null.
    /// </summary>
    [SetsRequiredMembers]
    internal UdiServiceUnsubscribe(Dictionary<string, string> dic)
    {
        if (dic.TryGetValue("unsubscribe", out string? value))
        {
            Unsubscribe = value;
        }
        if (dic.TryGetValue("id", out string? id))
        {
            Id = id;
        }

        if (Unsubscribe is null)
        {
            throw new ArgumentException("Parse failed, Unsubscribe must not be null.");
        }

        if (Id is null)
        {
            throw new ArgumentException("Parse failed, Id must not be null.");
        }
    }

    public override string ToMessageString()
    {
        var sb = new StringBuilder();

        sb.Append($"{nameof(Unsubscribe).ToLower()}: {Unsubscribe}\n");
        sb.Append($"{nameof(Id).ToLower()}: {Id}\n");

        return sb.ToString();
    }
}
