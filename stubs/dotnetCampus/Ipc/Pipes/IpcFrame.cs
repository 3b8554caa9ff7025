// Stand-in for dotnetCampus.Ipc: the wire framing shared by both ends of a pipe.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace dotnetCampus.Ipc.Pipes
{
    /// <summary>
    /// A frame is [int32 length][byte kind][int64 id][payload]; the length counts kind, id and payload.
    /// </summary>
    internal static class IpcFrame
    {
        public const byte Hello = 0;
        public const byte Request = 1;
        public const byte Response = 2;
        public const byte Notify = 3;

        public static async Task WriteAsync(Stream stream, byte kind, long id, byte[] payload, CancellationToken token)
        {
            var buffer = new byte[13 + payload.Length];
            BinaryPrimitives.WriteInt32LittleEndian(buffer, 9 + payload.Length);
            buffer[4] = kind;
            BinaryPrimitives.WriteInt64LittleEndian(buffer.AsSpan(5), id);
            payload.CopyTo(buffer, 13);
            await stream.WriteAsync(buffer, token).ConfigureAwait(false);
            await stream.FlushAsync(token).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when the other end closed the pipe.
        /// </summary>
        public static async Task<(byte Kind, long Id, byte[] Payload)?> ReadAsync(Stream stream, CancellationToken token)
        {
            var header = new byte[4];
            if (!await ReadExactlyAsync(stream, header, token).ConfigureAwait(false))
            {
                return null;
            }

            var body = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
            if (body.Length < 9 || !await ReadExactlyAsync(stream, body, token).ConfigureAwait(false))
            {
                return null;
            }

            return (body[0], BinaryPrimitives.ReadInt64LittleEndian(body.AsSpan(1)), body[9..]);
        }

        private static async Task<bool> ReadExactlyAsync(Stream stream, byte[] buffer, CancellationToken token)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = await stream.ReadAsync(buffer.AsMemory(read), token).ConfigureAwait(false);
                if (count == 0)
                {
                    return false;
                }

                read += count;
            }

            return true;
        }
    }
}
