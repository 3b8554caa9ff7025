// Stand-in for Sytazo.Collections: a shared empty array per element type.
using System;

namespace Sytazo.Collections
{
    public static class EmptyArray<T>
    {
        public static readonly T[] Value = Array.Empty<T>();
    }
}
