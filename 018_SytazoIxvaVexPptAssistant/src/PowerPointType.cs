namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PowerPoint 类型。
/// </summary>
public enum PowerPointType
{
    /// <summary>
    /// PowerPoint
    /// </summary>
    Office,

    /// <summary>
    /// WPP
    /// </summary>
    Wps
}
