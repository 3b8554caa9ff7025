// Stand-in for Sytazo.Paint.Framework.IRotateOriginSensitive (the maker's whiteboard framework).
using System.Windows;

namespace Sytazo.Paint.Framework
{
    public interface IRotateOriginSensitive
    {
        (bool keepStatus, Point resultPoint) TryGetSensitivePoint(Point point);
    }
}
