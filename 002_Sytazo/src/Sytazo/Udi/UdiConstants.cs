namespace Sytazo.Udi;

/// <summary>
/// Udi 中使用的常量
/// </summary>
public static class UdiConstants
{
    /// <summary>
    /// The Service names are not used in UdiClient.
    /// </summary>
    public const string UdiServiceWindowsPipeName = "com.ifpdos.udi.namedpipe";
    public const string UdiServiceLinuxSocketPath = "/run/com.ifpdos.udi.localsocket";
    /// <summary>
    /// UdiClient connects to these Client pipe and socket names.
    /// </summary>
    public const string UdiClientWindowsPipeName = "com.ifpdos.udi.server";
    public const string UdiClientLinuxSocketPath = "/run/com.ifpdos.udi.server";

    /// <summary>
    /// These paths are POSTed with a JSON body that carries the stream UUID.
    /// </summary>
    public const string AddSingleEventUrl = "/v1/udi/events/add/single";
    public const string AddMultiEventsUrl = "/v1/udi/events/add/list";
    public const string RemoveEventUrl = "/v1/udi/events/remove";
}
