/*
 * Internal disposable window contract whose one member sets a given WPF WindowState.
 */
using System;
using System.Windows;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 技术示教演示窗口互操作接口
    /// </summary>
    internal interface IPhotoShowsWindow : IDisposable
    {
        void ChangePhotoShowsState(WindowState windowState);
    }
}
