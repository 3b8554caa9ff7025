namespace Sytazo.IxvaVex.TeacherTabletAssistant.Communication;

/// <summary>
/// 平板与PC通信的 MessageContentId 常量。
/// </summary>
internal static class TabletMessageContentIDs
{
    // 协议版本
    public const int RequestProtocolVersion = 1; // PC → 平板
    /// <summary>
    /// Each response ID is its request ID plus one. Requests come from the PC, and the matching
    /// response goes back from the tablet.
    /// </summary>
    public const int ResponseProtocolVersion = 2; // 平板 → PC

    // SSO联登
    public const int RequestSsoLoginInfo = 100; // PC → 平板
    public const int ResponseSsoLoginInfo = 101; // 平板 → PC
    public const int RequestRegisterSsoLogin = 102; // PC → 平板
    public const int ResponseRegisterSsoLogin = 103; // 平板 → PC
    public const int RequestUnregisterSsoLogin = 104; // PC → 平板
    public const int ResponseUnregisterSsoLogin = 105; // 平板 → PC

    // 侧边栏小工具
    public const int RequestWidgetList = 200; // PC → 平板
    public const int ResponseWidgetList = 201; // 平板 → PC
    public const int RequestLaunchWidget = 202; // PC → 平板
    public const int ResponseLaunchWidget = 203; // 平板 → PC
}
