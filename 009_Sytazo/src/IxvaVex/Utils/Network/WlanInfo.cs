namespace Sytazo.IxvaVex.Utils.Network;

/// <summary>
/// The Wi-Fi network an adapter is connected to.
/// </summary>
public class WlanInfo
{
    public string SSID { get; set; } = string.Empty;

    public string? Password { get; set; }
}
