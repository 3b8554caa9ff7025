/*
 * Declares a disposable provider exposing read-only pen and eraser Mode values.
 */
using System;
using Sytazo.Paint.Framework;
namespace Sytazo.Paint.DesktopMode
{
    /// <summary>
    /// 桌面圆环菜单栏模式提供器接口。
    /// </summary>
    public interface IDesktopBoardModesProvider : IDisposable
    {
        Mode PenMode { get;  }

        Mode EraserMode { get;  }
    }
}
