namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PowerPoint 模式。
/// </summary>
public enum PowerPointMode
{
    /// <summary>
    /// 默认模式（选择）。
    /// </summary>
    Select,

    /// <summary>
    /// 笔模式（批注）。
    /// </summary>
    Pen,

    /// <summary>
    /// 擦除模式。
    /// </summary>
    Eraser
}

/// <summary>
/// PowerPoint 状态。
/// </summary>
public enum PowerPointStatus
{
    /// <summary>
    /// 不可用。
    /// </summary>
    Unavailable = 0,

    /// <summary>
    /// 编辑。
    /// </summary>
    Edit = 1,

    /// <summary>
    /// 放映。
    /// </summary>
    Display = 2
}
