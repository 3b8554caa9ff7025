using Sytazo.IxvaVex.PptAssistant.Helper;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PPT操作结果
/// </summary>
public class PowerPointCallResult(bool success, PowerPointCallResultCode resultCode)
{
    /// <summary>
    /// 成功结果
    /// </summary>
    public static PowerPointCallResult SuccessResult => new(true, PowerPointCallResultCode.Success);

    /// <summary>
    /// 结果代码
    /// </summary>
    public int Code { get; } = (int)resultCode;

    /// <summary>
    /// 操作是否成功
    /// </summary>
    public bool Success { get; } = success;

    /// <summary>
    /// 结果消息
    /// </summary>
    public string Message { get; } = AttributeHelper.GetCustomAttribute<AttachedMessageAttribute>(resultCode)?.Description ?? string.Empty;
}
