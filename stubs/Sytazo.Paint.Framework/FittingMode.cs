// Stand-in for Sytazo.Paint.Framework.FittingMode (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum FittingMode
    {
        Automatic,
        Stretch,
    }
}
