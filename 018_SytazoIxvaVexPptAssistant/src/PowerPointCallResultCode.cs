using Sytazo.IxvaVex.Api;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PowerPoint 调用结果的错误码。
/// </summary>
public enum PowerPointCallResultCode
{
    /// <summary>
    /// 成功。
    /// </summary>
    [AttachedMessage("成功.")]
    Success = 0,

    /// <summary>
    /// 未知异常。
    /// </summary>
    [AttachedMessage("未知异常.")]
    UnknownError,

    /// <summary>
    /// PPT助手服务未关联到PPT，当前操作无法执行。
    /// </summary>
    [AttachedMessage("PPT助手服务未关联到PPT，当前操作无法执行.")]
    ServiceNotInitialize,

    /// <summary>
    /// 见 <see cref="NotSupportedException"/>。
    /// <para/>
    /// <para>
    /// 当调用的方法不受支持时，<br/>
    /// 或者当尝试读取、搜索或写入不支持所调用功能的流时引发的异常。
    /// </para>
    /// </summary>
    [AttachedMessage("当调用的方法不受支持时，或者当尝试读取、搜索或写入不支持所调用功能的流时引发的异常.")]
    NotSupportedException
}
