// Stand-in for Sytazo.IO: turns a log entry into the text written to the file.
namespace Sytazo.IO
{
    public interface ILogValuesFormatter
    {
        string Format(in LogValueContext context);
    }
}
