// Stand-in for Sytazo.Net.Http: a response body that could not be read.
using System;

namespace Sytazo.Net.Http
{
    public class ParseException : Exception
    {
        public ParseException(string message, Exception? innerException) : base(message, innerException)
        {
        }
    }
}
