// Stand-in for the maker's Win32 wrapper: a buffer of UTF-16 characters a Win32 call writes into.
using System;

namespace Sytazo
{
    public class LPWSTR
    {
        public LPWSTR(int length)
        {
            Buffer = new char[length];
        }

        internal char[] Buffer { get; }

        public override string ToString()
        {
            var end = Array.IndexOf(Buffer, '\0');
            return new string(Buffer, 0, end < 0 ? Buffer.Length : end);
        }
    }
}
