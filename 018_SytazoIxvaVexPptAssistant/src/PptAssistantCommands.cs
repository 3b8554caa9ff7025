/*
 * Static command slots for slide navigation, pen and eraser modes, exit, share and window updates;
 * each reads null until code in this assembly assigns it through the internal setter.
 */
using System.Windows.Input;

namespace Sytazo.IxvaVex.PptAssistant;
#pragma warning disable 1591
internal static class PptAssistantCommands
{
    public static ICommand PreviousPage { get; internal set; }
    public static ICommand NextPage { get; internal set; }
    public static ICommand GotoSlide { get; internal set; }
    public static ICommand GotoSelectMode { get; internal set; }
    public static ICommand GotoPenMode { get; internal set; }
    public static ICommand GotoEraserMode { get; internal set; }
    public static ICommand Exit { get; internal set; }
    public static ICommand Share { get; internal set; }

    public static ICommand SetCurrentSlideShowWindowForeground { get; internal set; }
    public static ICommand UpdateSlideViewModelInfo { get; internal set; }
    public static ICommand ShowPerceptionResult { get; internal set; }
}
