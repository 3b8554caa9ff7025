/*
 * Declares the program's entry point, which runs nothing and returns at once.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;

namespace Sytazo.Hotspot.Win10Hotspot;

internal class Program
{
    [SupportedOSPlatform("windows")]
    static void Main()
    {
    }
}
