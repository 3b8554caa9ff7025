// Stands in for the UDI hub's side of one UdiService connection: the topics it registered and its open requests.
using System.Collections.Concurrent;
using System.Text;

namespace Sytazo.IxvaVex.Hosts.UdiHub;

internal class UdiHubServiceConnection
{
    private readonly Stream _stream;
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    public UdiHubServiceConnection(Stream stream)
    {
        _stream = stream;
    }

    public ConcurrentDictionary<string, byte> Topics { get; } = new();

    /// <summary>
    /// Requests sent to the service, by id, waiting for the "response: id" message.
    /// </summary>
    public ConcurrentDictionary<string, TaskCompletionSource<Dictionary<string, string>>> Pending { get; } = new();

    /// <summary>
    /// Writes one "key: value" line per pair and the blank line that closes the message.
    /// </summary>
    public async Task SendAsync(params (string Key, string Value)[] lines)
    {
        var sb = new StringBuilder();
        foreach (var (key, value) in lines)
        {
            // A value can't span lines; JSON keeps its meaning with its line breaks as spaces.
            sb.Append(key).Append(": ").Append(value.Replace('\r', ' ').Replace('\n', ' ')).Append('\n');
        }
        sb.Append('\n');

        await _writeLock.WaitAsync();
        try
        {
            await _stream.WriteAsync(Encoding.UTF8.GetBytes(sb.ToString()));
            await _stream.FlushAsync();
        }
        finally
        {
            _writeLock.Release();
        }
    }
}
