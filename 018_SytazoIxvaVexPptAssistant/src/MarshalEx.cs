/*
 * Looks up an already running COM server by ProgID. The ProgID is first turned into a CLSID, and
 * that CLSID is then looked up among the active objects registered with OLE.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 获取正在运行的 COM 对象
/// </summary>
public static class MarshalEx
{
    /// <summary>
    /// With PreserveSig false, each of these imports throws an exception instead of returning a
    /// failing HRESULT, and the try/catch below relies on that.
    /// </summary>
    [DllImport("ole32.dll", EntryPoint = "CLSIDFromProgIDEx", PreserveSig = false)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    private static extern void CLSIDFromProgIDEx([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

    [DllImport("ole32.dll", EntryPoint = "CLSIDFromProgID", PreserveSig = false)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    private static extern void CLSIDFromProgID([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

    [DllImport("oleaut32.dll", EntryPoint = "GetActiveObject", PreserveSig = false)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    private static extern void GetActiveObject(ref Guid rclsid, nint reserved, [MarshalAs(UnmanagedType.Interface)] out object ppunk);

    /// <summary>
    /// 根据 ProgID 获取正在运行的 COM 对象
    /// </summary>
    /// <param name="id">ProgID</param>
    /// <returns>COM 对象</returns>
    [SecurityCritical]
    public static object GetActiveObject(string id)
    {
        Guid clsid;
        try
        {
            CLSIDFromProgIDEx(id, out clsid);
        }
        catch (Exception)
        {
            // Fallback when the Ex variant fails; if this call also fails, its exception reaches
            // the caller.
            CLSIDFromProgID(id, out clsid);
        }

        // Throws if no instance of that class is currently registered as active.
        GetActiveObject(ref clsid, IntPtr.Zero, out object obj);
        return obj;
    }
}
