// Stand-in for Sytazo.ComponentModel.DynamicRendererUnhandledException (the maker's utility library).
using System;

namespace Sytazo.ComponentModel
{
    /// <summary>
    /// An exception thrown inside a live-ink renderer's stylus callbacks.
    /// </summary>
    public class DynamicRendererUnhandledException : Exception
    {
        public DynamicRendererUnhandledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
