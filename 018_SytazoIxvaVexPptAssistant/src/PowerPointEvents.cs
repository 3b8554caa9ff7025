/*
 * Carries slide show state out of the assistant through three parts: an event-args type with the
 * current slide index and slide count, a settable snapshot of the presentation, and a static hub
 * of events. Code in this assembly calls the internal Raise methods, while outside code can only
 * subscribe. Handlers run synchronously on the raising thread, and raising an event with no
 * subscribers does nothing.
 */
using System;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PPT放映开始事件需要带上参数保存关键的信息
/// </summary>
public class SlideShowSlideChangedEventArgs : EventArgs
{
    public SlideShowSlideChangedEventArgs(int currentSlideIndex, int slideCount)
    {
        SlideCount = slideCount;
        CurrentSlideIndex = currentSlideIndex;
    }

    public int CurrentSlideIndex { get; }

    public int SlideCount { get; }
}

/// <summary>
/// PPT客户端信息
/// </summary>
public class PowerPointInfo
{
    /// <summary>
    /// 当前幻灯片页号
    /// </summary>
    public int CurrentSlideIndex { get; set; }

    /// <summary>
    /// 幻灯片总页数
    /// </summary>
    public int SlideCount { get; set; }

    /// <summary>
    /// PPT 标题（仅文件名）
    /// </summary>
    public string PptTitle { get; set; }

    /// <summary>
    /// PPT 类型
    /// </summary>
    public PowerPointType PowerPointType { get; set; }

    /// <summary>
    /// PPT 当前状态
    /// </summary>
    public PowerPointStatus PowerPointStatus { get; set; }
}

/// <summary>
/// 将外部事件变成对内的干扰事件，当做输入源
/// </summary>
public static class PptAssistantEvents
{
    /// <summary>
    /// Because these events are static, each subscriber stays reachable until it unsubscribes.
    /// </summary>
    public static event EventHandler SlideShowBegin;

    internal static void RaiseSlideShowBeginEvent(object sender, EventArgs args)
    {
        // The null-conditional call reads the delegate once, so a handler removed on another
        // thread between the check and the call cannot cause a null reference.
        SlideShowBegin?.Invoke(sender, args);
    }

    public static event EventHandler SlideShowEnd;

    internal static void RaiseSlideShowEndEvent(object sender, EventArgs args)
    {
        SlideShowEnd?.Invoke(sender, args);
    }

    public static event EventHandler CloseFinal;

    internal static void RaiseCloseFinalEvent(object sender, EventArgs args)
    {
        CloseFinal?.Invoke(sender, args);
    }

    public static event EventHandler<SlideShowSlideChangedEventArgs> SlideShowSlideChanged;

    internal static void RaiseSlideShowSlideChangedEvent(object sender, SlideShowSlideChangedEventArgs args)
    {
        SlideShowSlideChanged?.Invoke(sender, args);
    }

    public static event EventHandler ChangeQrCodeControlWindowVisibility;

    internal static void RaiseChangeQrCodeControlWindowVisibilityEvent(object sender, EventArgs args)
    {
        ChangeQrCodeControlWindowVisibility?.Invoke(sender, args);
    }
}
