/*
 * Holds the pipe names and socket paths for the local transport and the URL paths for adding and
 * removing event subscriptions.
 */
namespace Sytazo.Udi;

/// <summary>
/// Udi 中使用的常量
/// </summary>
public static class UdiConstants
{
    public static string UdiServiceWindowsPipeName { get; set; } = "com.ifpdos.udi.namedpipe";
    public static string UdiServiceLinuxSocketPath { get; set; } = "/run/com.ifpdos.udi.localsocket";
    /// <summary>
    /// The connect callbacks read these on every new connection, so a later change affects new
    /// connections only.
    /// </summary>
    public static string UdiClientWindowsPipeName { get; set; } = "com.ifpdos.udi.server";
    public static string UdiClientLinuxSocketPath { get; set; } = "/run/com.ifpdos.udi.server";

    public const string AddSingleEventUrl = "/v1/udi/events/add/single";
    public const string AddMultiEventsUrl = "/v1/udi/events/add/list";
    public const string RemoveEventUrl = "/v1/udi/events/remove";
}
