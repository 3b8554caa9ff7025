/*
 * Releases COM runtime callable wrappers without letting failures escape. Null and non-COM
 * arguments are ignored, and any exception is swallowed; it is logged, with the tag, only when a
 * log is passed. SafeRelease drops the wrapper's whole reference count and Release drops one
 * reference. ForceReleaseAll makes the garbage collector finalize wrappers that are no longer
 * referenced.
 */
using Sytazo.Diagnostics.Trace;
using System;
using System.Runtime.InteropServices;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// COM 对象释放辅助方法
/// </summary>
internal static class ComHelper
{
    /// <summary>
    /// 彻底释放 COM 对象（引用计数直接归零）
    /// </summary>
    /// <param name="comObject">要释放的对象</param>
    /// <param name="log">日志</param>
    /// <param name="tag">调用位置标记</param>
    public static void SafeRelease(object comObject, ILogTracer log = null, string tag = null)
    {
        if (comObject == null)
        {
            return;
        }
        try
        {
            if (Marshal.IsComObject(comObject))
            {
                // Sets the wrapper's count to zero at once, so any other holder of the same
                // wrapper fails on later calls through it.
                Marshal.FinalReleaseComObject(comObject);
            }
        }
        catch (Exception ex)
        {
            log?.Error("[ComHelper] SafeRelease failed at " + tag + ": " + ex.Message);
        }
    }

    /// <summary>
    /// 释放 COM 对象（引用计数减一）
    /// </summary>
    /// <param name="comObject">要释放的对象</param>
    /// <param name="log">日志</param>
    /// <param name="tag">调用位置标记</param>
    public static void Release(object comObject, ILogTracer log = null, string tag = null)
    {
        if (comObject == null)
        {
            return;
        }
        try
        {
            if (Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
        catch (Exception ex)
        {
            log?.Error("[ComHelper] Release failed at " + tag + ": " + ex.Message);
        }
    }

    /// <summary>
    /// 强制回收，确保未引用的 COM 对象被释放
    /// </summary>
    public static void ForceReleaseAll()
    {
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // The second round reclaims objects that became unreachable only after the first round's
        // finalizers had run.
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
