using System.Runtime.CompilerServices;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 二维码状态。
/// </summary>
public enum QrCodeStatus
{
    /// <summary>
    /// 无。
    /// </summary>
    None = 0,

    /// <summary>
    /// 正在加载。
    /// </summary>
    LoadingQrCode = 1,

    /// <summary>
    /// 可以和移动端通信的二维码。
    /// </summary>
    QrCode = 2,

    /// <summary>
    /// 错误。
    /// </summary>
    QrCodeError = 4,

    /// <summary>
    /// 通过移动端扫描。
    /// </summary>
    QrCodeScanned = 8,

    /// <summary>
    /// 登录失败。
    /// </summary>
    LoginFailed = 16,

    /// <summary>
    /// 网络异常。
    /// </summary>
    NetworkError = 32
}
