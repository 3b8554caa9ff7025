// Stand-in for Sytazo.IO: a log formatter made of a delegate.
using System;

namespace Sytazo.IO
{
    public class DelegateLogValuesFormatter : ILogValuesFormatter
    {
        private readonly Func<LogValueContext, string> _format;

        public DelegateLogValuesFormatter(Func<LogValueContext, string> format) => _format = format;

        public string Format(in LogValueContext context) => _format(context);
    }
}
