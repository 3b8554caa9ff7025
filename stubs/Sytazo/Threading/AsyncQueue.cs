// Stand-in for Sytazo.Threading: a queue whose readers wait for the next item.
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Sytazo.Threading
{
    public class AsyncQueue<T>
    {
        private readonly Channel<T> _channel = Channel.CreateUnbounded<T>();

        public void Enqueue(T item) => _channel.Writer.TryWrite(item);

        public async Task<T> DequeueAsync() => await _channel.Reader.ReadAsync().ConfigureAwait(false);
    }
}
