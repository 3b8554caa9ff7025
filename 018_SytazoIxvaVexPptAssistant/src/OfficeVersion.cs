using Sytazo.Diagnostics.Trace;
using Sytazo.IO;
using Microsoft.Win32;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 表示获取得到的 Office 版本信息。
/// </summary>
enum OfficeVersion
{
    /// <summary>
    /// Unknown。
    /// </summary>
    Unknown,

    /// <summary>
    /// 该版本号为: 12.0
    /// </summary>
    Office2007,

    /// <summary>
    /// 该版本号为: 14.0
    /// </summary>
    Office2010,

    /// <summary>
    /// 该版本号为: 15.0
    /// </summary>
    Office2013,

    /// <summary>
    ///该版本号为: 16.0
    /// 即：16.0.XXXXX.XXXXX
    /// </summary>
    Office2016,

    /// <summary>
    /// 该版本号为: 16.0.1XXXX.XXXXX
    /// </summary>
    Office2019
}
