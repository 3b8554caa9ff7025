// Stand-in for Sytazo.Paint.Framework.Mode (the maker's whiteboard framework): the members the ink
// modes use.
namespace Sytazo.Paint.Framework
{
    public abstract partial class Mode
    {
        public bool IsOn => IsSwitchedOn;
    }
}
