// Stand-in for Sytazo.Paint.Framework.Settings.TraceSettings (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Where the board's diagnostic traces go; none by default.
    /// </summary>
    public class TraceSettings : BoardSettings
    {
        public IBoardTracer? Tracer { get; set; }
    }

    public interface IBoardTracer
    {
        void Trace(string category, string message);
    }
}
