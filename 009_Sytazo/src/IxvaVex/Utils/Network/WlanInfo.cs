namespace Sytazo.IxvaVex.Utils.Network;

/// <summary>
/// The Wi-Fi an adapter is connected to. Password is null when Windows does not hand it out.
/// </summary>
public class WlanInfo
{
    public string SSID { get; set; }

    public string Password { get; set; }
}
