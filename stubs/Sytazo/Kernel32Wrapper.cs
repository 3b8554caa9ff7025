// Stand-in for the maker's Win32 wrapper: kernel32's GetComputerNameEx, which exists only on Windows.
using System;
using System.Runtime.InteropServices;

namespace Sytazo
{
    public static class Kernel32Wrapper
    {
        /// <summary>
        /// Writes the computer name into <paramref name="lpBuffer"/>; false when it can't (or off Windows).
        /// </summary>
        public static bool GetComputerNameEx(COMPUTER_NAME_FORMAT nameType, LPWSTR lpBuffer, ref DWORD lpnSize)
        {
            if (!OperatingSystem.IsWindows())
            {
                return false;
            }

            uint size = lpnSize;
            var result = GetComputerNameExW(nameType, lpBuffer.Buffer, ref size);
            lpnSize = size;
            return result;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetComputerNameExW(COMPUTER_NAME_FORMAT nameType, [Out] char[] lpBuffer, ref uint lpnSize);
    }
}
