/*
 * Routed event arguments that add a single Show flag to the event and source passed to
 * RoutedEventArgs.
 */
using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes;

public class ShapeRoutedEventArgs : RoutedEventArgs
{
    /// <summary>
    /// 决定显示位置节点的显示状态  
    /// </summary>
    public bool Show;

    public ShapeRoutedEventArgs(
        RoutedEvent myEvent,
        object obj,
        bool show)
        : base(myEvent, obj)
    {
        Show = show;
    }
}
