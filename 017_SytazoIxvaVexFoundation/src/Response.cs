/*
 * Plain result objects for callers. IsNetworkOK reports whether the HTTP exchange succeeded.
 * IsOperationCanceled is set only after construction and is false by default. Response<T> adds a
 * settable data payload.
 */
using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.Foundation
{
    public class Response
    {
        public Response(bool success, int errorCode, string message, bool isNetworkOk)
        {
            Success = success;
            ErrorCode = errorCode;
            Message = message;
            IsNetworkOK = isNetworkOk;
        }

        public bool Success { get; }

        public int ErrorCode { get; }

        public string Message { get; }

        public bool IsNetworkOK { get; }

        public bool IsOperationCanceled { get; set; }
    }

    public class Response<T> : Response
    {
        public Response(bool success, int errorCode, string message, T data, bool isNetworkOK)
            : base(success, errorCode, message, isNetworkOK)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}
