// Stand-in for Sytazo.Paint.Framework.Settings.IStylusPlugInSource (the maker's whiteboard framework).
using System.Windows.Input.StylusPlugIns;

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// An input layer that hosts stylus plug-ins for elements above it.
    /// </summary>
    public interface IStylusPlugInSource
    {
        StylusPlugInCollection StylusPlugIns { get; }
    }
}
