/*
 * Detects attached USB controller devices and answers hardware questions from a cached scan. The
 * static constructor registers extra ids with McuHunter, runs the first scan and derives
 * IsLegacyMelnoZa. IsIwb and IsVelsatecIwb are computed on first read and then cached. Once a scan
 * has produced a list, FindAll keeps returning it, so devices connected later are not seen.
 * CheckIsSytazoDeviceAsync starts a recognition task on its first call and stores it for later
 * calls.
 */
using Sytazo.IO;
using Sytazo.Mcu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Sytazo.Mcu.HardwareDeviceRegisterRecognizer;
using Linq;

namespace Sytazo.IxvaVex.Utils;

public static class HardwareRecognizer
{
    private const string Tag = "HardwareRecognizer";

    private static Task<HardwareRecognizeResult>? _mcuHardwareDeviceRegisterRecognizerTask;

    private static bool? _isIwb;

    private static bool? _isVelsatecIwb;

    public static bool IsIwb
    {
        get
        {
            if (_isIwb == null)
            {
                bool isIwb = GetIsIwbFromDevice();
                _isIwb = isIwb;
                return isIwb;
            }
            
            return _isIwb.Value;
        }

    }

    public static bool IsVelsatecIwb
    {
        get
        {
            if (_isVelsatecIwb == null)
            {
                var b = IsIwb && !IsFriendshipIwb();
                _isVelsatecIwb = b;
                return b;
            }
            
            return _isVelsatecIwb.Value;
        }
    }

    public static bool IsLegacyMelnoZa { get; }

    private static List<UsbId>? DetectedMcuList { get; set; }

    /// <summary>
    /// 为指定pid添加识别功能
    /// </summary>
    /// <param name="vid">厂商标识</param>
    /// <param name="pid">外设标识</param>
    private static void AddDevice(int vid, int pid)
    {
        // UsbId receives pid before vid here, the reverse of this method's parameter order.
        McuHunter.DefineDeviceMcu.Add(new UsbId(pid, vid ,string.Empty));
    }

    private static bool IsFriendshipIwb()
        => _friendshipIwb.Any(x => Find(x.Pid, x.Vid));

    /// <summary>
    /// Static field initializers run in textual order before the static constructor body, so this
    /// list is ready when the constructor reads it.
    /// </summary>
    private static readonly List<UsbId> _friendshipIwb = new() { new UsbId(0x100, 0x2757, "") };

    static HardwareRecognizer()
    {
        _friendshipIwb.ForEach(x => AddDevice(x.Vid, x.Pid));

        var usbIds = FindAll();

        var mcu309 = new UsbId(0xAA55, 0x10E0, "col01");
        // Only the Pid and Vid of mcu309 are compared; its key is not.
        IsLegacyMelnoZa = usbIds.AllAny(usbId => usbId.Pid is >= 0x01 and <= 0x20) || usbIds.Any(usbId => usbId.Pid == mcu309.Pid && usbId.Vid == mcu309.Vid);
    }
    public static async Task<bool> CheckIsSytazoDeviceAsync()
    {
        _mcuHardwareDeviceRegisterRecognizerTask ??= Task.Run(CheckIsSytazoDevice);

        // On timeout the task keeps running and stays stored, so a later call awaits the same task
        // with a new 20-second window.
        if (await Task.WhenAny(_mcuHardwareDeviceRegisterRecognizerTask, Task.Delay(TimeSpan.FromSeconds(20))) == _mcuHardwareDeviceRegisterRecognizerTask)
        {
            var mcuRecognizeResult = await _mcuHardwareDeviceRegisterRecognizerTask;
            Log.Info($"[{Tag}] {mcuRecognizeResult}");
            // Only All and Part count as a match; any other level returns false.
            if (mcuRecognizeResult.SuccessLevel is SuccessLevel.All or SuccessLevel.Part)
            {
                return true;
            }
        }
        else
        {
            Log.Info($"[{Tag}] Mcu Timeout");
        }

        return false;
    }

    public static bool GetIsIwbFromDevice()
    {
        bool isIwb = false;

        try
        {
            isIwb = FindAll().Any();
        }
        catch (Exception ex)
        {
            Log.Error(ex);
        }

        return isIwb;
    }

    /// <summary>
    /// Overrides the cached value. IsVelsatecIwb is cached separately, so if it has already been
    /// read it keeps its old value.
    /// </summary>
    public static void SetIsIwb(bool isIwb)
    {
        _isIwb = isIwb;
    }

    public static List<UsbId> FindAll()
    {
        DetectedMcuList ??= McuHunter.FindAll();

        return DetectedMcuList;
    }

    /// <summary>
    /// The key is compared only when one is given, with case-sensitive ordinal equality.
    /// </summary>
    public static bool Find(int pid, int vid, string? key = null)
        => FindAll().Any(temp => temp.Pid == pid && temp.Vid == vid && (string.IsNullOrEmpty(key) || temp.Key.Equals(key)));

    public static void Confirm(int vid, int pid, string key, int length, byte[] command, Action<byte[]> confirmAction)
    {
        var hid = new Usb();
        try
        {
            if (hid.Connect(vid, pid, key))
            {
                if (hid.Write(command))
                {
                    // The reply replaces only the local command reference; the caller's own
                    // reference is unaffected.
                    if (hid.Read(length, out command))
                    {
                        confirmAction.Invoke(command);
                    }
                }
            }
        }
        finally
        {
            try
            {
                // Disconnect runs whatever happened above, and its own exceptions are discarded so
                // they cannot replace an exception from the connect, write, read or callback.
                hid.Disconnect();
            }
            catch (Exception)
            {
            }
        }
    }
}
