/*
 * Upload failure whose ToString shows only Message, so string output leaves out the inner
 * exception; FetchErrorCode maps it to ClientErrorCode.UploadException.
 */
using System;

namespace Sytazo.IxvaVex.Foundation
{
    public class UploadException : Exception
    {
        public UploadException(string message, Exception innerException)
            : base(message, innerException)
        { }

        public override string ToString()
        {
            return Message;
        }
    }
}
