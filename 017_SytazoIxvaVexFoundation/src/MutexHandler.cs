/*
 * Allows only one running instance by means of a named system mutex. CheckCanRun creates and owns
 * the mutex, and returns false if another process created it first. ReleaseMutex frees the mutex
 * on exit.
 */
using System;
using System.Threading;
using Sytazo.IO;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
/// 单例保证
/// </summary>
public static class MutexHandler
{
    private static Mutex? _mutex;

    /// <summary>
    /// 检查是否可以运行
    /// </summary>
    public static bool CheckCanRun()
    {
        _mutex = new Mutex(true, "IxvaVex_SingletonMutex", out var createdNew);
        if (!createdNew)
        {
            // A mutex that this call did not create is not owned by this thread, so it is only
            // disposed.
            _mutex.Dispose();
            return false;
        }

        return true;
    }

    /// <summary>
    /// 释放互斥锁资源
    /// </summary>
    public static void ReleaseMutex()
    {
        try
        {
            _mutex?.ReleaseMutex();
            _mutex?.Dispose();
        }
        catch (Exception e)
        {
            Log.Error("ReleaseMutex failed!", e);
        }
    }
}
