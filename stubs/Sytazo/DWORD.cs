// Stand-in for the maker's Win32 wrapper: an unsigned 32-bit Win32 value.
namespace Sytazo
{
    public struct DWORD
    {
        private readonly uint _value;

        public DWORD(uint value)
        {
            _value = value;
        }

        public static implicit operator DWORD(int value) => new((uint)value);

        public static implicit operator DWORD(uint value) => new(value);

        public static implicit operator uint(DWORD value) => value._value;
    }
}
