using System;
namespace ByteRTCWinCS
{
    /// <summary>
    /// A server answer: <see cref="Code"/> 0 is success. Disposable because the native side owns
    /// the answer it is read from.
    /// </summary>
    public class BaseResponseWrapper : IDisposable
    {
        public int Code { get; set; }

        public string TraceId { get; set; }

        public string Message { get; set; }

        public void Dispose()
        {
        }
    }
}
