using System;
using System.Runtime.InteropServices;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// COM 资源作用域，确保使用后自动释放 COM 对象（窗口对象，PPT对象等）
/// </summary>
/// <typeparam name="T">要托管的 COM 类型</typeparam>
internal readonly struct ComScope<T>(T comObject) : IDisposable where T : class
{
    /// <summary>
    /// 受保护的目标 COM 对象
    /// </summary>
    public T Value { get; } = comObject;

    /// <summary>
    /// Releases one reference count. A null or non-COM value is ignored. Release errors are
    /// swallowed, so disposing twice does not throw.
    /// </summary>
    public void Dispose()
    {
        // 确保只释放真正的 COM 对象
        if (Value != null && Marshal.IsComObject(Value))
        {
            try
            {
                Marshal.ReleaseComObject(Value);
            }
            catch
            {
                // 忽略释放异常，如多次 Dispose，或被其他地方提前释放（即使可能导致 HRESULT 错误）
            }
        }
    }
}

/// <summary>
/// COM 资源包装器工厂方法，简化作用域对象创建
/// </summary>
internal static class ComScope
{
    /// <summary>
    /// 包装一个 COM 对象为作用域对象，使得其在 using 语句退出时自动释放。
    /// </summary>
    /// <typeparam name="T">COM 对象类型</typeparam>
    /// <param name="obj">要托管的对象</param>
    /// <returns>COM 资源作用域对象</returns>
    public static ComScope<T> Wrap<T>(T obj) where T : class => new(obj);
}
