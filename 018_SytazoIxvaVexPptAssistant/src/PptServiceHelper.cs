/*
 * Decides whether the PPT service may run by looking up the teaching client's registry entry, and
 * holds the registry paths that the status monitor also uses.
 */
using System;
using Sytazo.Diagnostics.Trace;
using Microsoft.Win32;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PPT服务相关的静态帮助类
/// </summary>
internal static class PptServiceHelper
{
    private static ILogTracer _logTracer = null;
    public const string VelsatecRegistry = "SOFTWARE\\Velsatec";
    public const string PincoRegistry = @"SOFTWARE\Velsatec\velsatecPincoTeacher";

    public static void SetLogTracer(ILogTracer logTracer)
    {
        _logTracer = logTracer;
    }

    public static bool IsPptServiceCanRun()
    {
        try
        {
            // Opens HKEY_LOCAL_MACHINE in the 32-bit registry view, so on 64-bit Windows the
            // lookup goes to the 32-bit part of the registry.
            using var local = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using (RegistryKey registryKey = local.OpenSubKey(PincoRegistry))
            {
                var exePath = registryKey?.GetValue("ActualExePath") as string;
                // Only a non-empty ActualExePath blocks the service. A missing key, a missing
                // value, a non-string value or any exception all give true.
                if (!string.IsNullOrEmpty(exePath))
                {
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            _logTracer?.Error(ex, "Check IsPptServiceCanRun Failed!");
        }

        return true;
    }
}
