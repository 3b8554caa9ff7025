/*
 * Outgoing notification, built with MakeNotify and sent through UdiService.Notify, written as
 * notify, data, id and version lines.
 */
using System.Text;

namespace Sytazo.Udi.Service;

public class UdiServiceNotify : UdiServiceMessage
{
    public required string Notify { get; set; }

    public required string Data { get; set; }

    public required string Id { get; set; }

    public required int Version { get; set; }

    public override string ToMessageString()
    {
        var sb = new StringBuilder();

        sb.Append($"{nameof(Notify).ToLower()}: {Notify}\n");
        sb.Append($"{nameof(Data).ToLower()}: {Data}\n");
        sb.Append($"{nameof(Id).ToLower()}: {Id}\n");
        sb.Append($"{nameof(Version).ToLower()}: {Version}\n");

        return sb.ToString();
    }

    /// <summary>
    /// A missing id becomes a new GUID string, so each notification gets a distinct id unless one
    /// is passed; version defaults to 1.
    /// </summary>
    public static UdiServiceNotify MakeNotify(string notify, string data, string? id = null, int version = 1)
    {
        return new UdiServiceNotify
        {
            Notify = notify,
            Data = data,
            Id = id ?? Guid.NewGuid().ToString(),
            Version = version
        };
    }
}
