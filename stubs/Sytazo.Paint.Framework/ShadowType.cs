// Stand-in for Sytazo.Paint.Framework.ShadowType (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    public enum ShadowType
    {
        Empty = -1,
        None = 0,
        ShadowAround,
        ShadowSurroundRound,
    }
}
