/*
 * Records whether the presentation host is WPS or Office and which version it is, for telemetry.
 * UpdatePptApplicationInfo classifies the executable path. A WPS path takes its version from a
 * dotted number found in the path; any other path maps the version string to an Office release
 * name. Until that method is called, SoftWareType is null and Version reports Unknown.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// PPT环境信息
/// </summary>
public static class PptVersionManager
{
    /// <summary>
    /// 版本
    /// </summary>
    public static string Version => !string.IsNullOrWhiteSpace(_version) ? _version : OfficeVersion.Unknown.ToString();

    /// <summary>
    /// 软件类型
    /// </summary>
    public static string SoftWareType => _softwareType;

    /// <summary>
    /// 金山
    /// </summary>
    public const string KingSoftSimplifyName = "kingsoft";
    /// <summary>
    /// 金山
    /// </summary>
    public const string WpsSimplifyName = "wps";
    /// <summary>
    /// 金山
    /// </summary>
    public const string WppSimplifyName = "wpp";
    /// <summary>
    /// Left empty when a WPS path holds no dotted version; the Version getter then reports Unknown,
    /// the same as for null.
    /// </summary>
    private static string _version = null;
    private static string _softwareType = null;
    /// <summary>
    /// Guards UpdatePptApplicationInfo so that concurrent calls do not interleave the paired writes
    /// of type and version.
    /// </summary>
    private static readonly object Locker = new();

    /// <summary>
    /// 通过app路径判断是否是wps
    /// </summary>
    /// <param name="path">路径</param>
    /// <returns>是否wps</returns>
    public static bool IsWpsPath(string path) => path.ToLower().Contains(KingSoftSimplifyName) || path.ToLower().Contains(WpsSimplifyName) || path.ToLower().Contains(WppSimplifyName);

    /// <summary>
    /// 获取 Office 或 WPS 启动实例信息。
    /// </summary>
    /// <param name="path">ppt 路径</param>
    /// <param name="versionInfo">版本号，如 "15.0"</param>
    public static void UpdatePptApplicationInfo(string path, string versionInfo)
    {
        lock (Locker)
        {
            // Path.GetFullPath throws on a null or empty path. The substring checks work on
            // lowercase text, so a folder named Kingsoft, for example, is enough to match.
            if (TryGetWpsVersion(path: Path.GetFullPath(path).ToLower(), version: out string v))
            {
                _softwareType = WpsSimplifyName;
                _version = v;
            }
            else
            {
                _softwareType = "office";
                // The version string must match exactly: "16.0" maps to Office2016, while "16" or
                // "11.0" leave Unknown.
                _version = GetOfficeVersion(versionInfo);
            }
        }
    }

    /// <summary>
    /// 获取Office版本
    /// </summary>
    /// <param name="versionInfo">版本信息</param>
    /// <returns>版本</returns>
    private static string GetOfficeVersion(string versionInfo)
    {
        string version = OfficeVersion.Unknown.ToString();
        switch (versionInfo)
        {
            case "12.0":
                {
                    version = OfficeVersion.Office2007.ToString();
                    break;
                }
            case "14.0":
                {
                    version = OfficeVersion.Office2010.ToString();
                    break;
                }
            case "15.0":
                {
                    version = OfficeVersion.Office2013.ToString();
                    break;
                }
            case "16.0":
                {
                    version = OfficeVersion.Office2016.ToString();
                    break;
                }
            case "17.0":
                {
                    version = OfficeVersion.Office2019.ToString();
                    break;
                }
        }

        return version;
    }

    /// <summary>
    /// 获取WPS版本
    /// </summary>
    /// <param name="path">程序路径</param>
    /// <param name="version">出参版本</param>
    /// <returns>是否找到版本</returns>
    private static bool TryGetWpsVersion(string path, out string version)
    {
        version = null;
        if (!IsWpsPath(path))
        {
            return false;
        }

        // Takes the first four-part number anywhere in the path: \kingsoft\wps
        // office\11.1.0.12345\office6\wpp.exe gives 11.1.0.12345. If there is no such number,
        // Value is empty but true is still returned.
        Match match = Regex.Match(path, @"(\d+\.){3}\d+"); // 匹配类似 10.1.0.12345 的版本号
        version = match.Value;
        return true;
    }
}
