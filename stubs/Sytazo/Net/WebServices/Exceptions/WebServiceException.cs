// Stand-in for Sytazo.Net.WebServices.Exceptions: a request the service could not complete.
using System;

namespace Sytazo.Net.WebServices.Exceptions
{
    public class WebServiceException : Exception
    {
        public WebServiceException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }
}
