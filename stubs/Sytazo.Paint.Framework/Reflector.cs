// Stand-in for Sytazo.Paint.Framework.Reflector (the maker's whiteboard framework).
using System.Reflection;

namespace Sytazo.Paint.Framework
{
    public static class Reflector
    {
        public static object? GetProperty(object target, string name) =>
            target.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(target);
    }
}
