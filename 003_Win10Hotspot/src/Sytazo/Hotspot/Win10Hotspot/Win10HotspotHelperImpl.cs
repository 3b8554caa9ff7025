/*
 * Controls the Windows mobile hotspot through the WinRT tethering manager and, separately, a Wi-Fi
 * Direct access point. Each tethering call first resolves a connection profile with
 * GetConnectionProfileAsync and builds a fresh NetworkOperatorTetheringManager from it, so no
 * tethering state is kept between calls. Failures are logged through HotspotLog instead of thrown,
 * and the caller gets a default status, a null pair or false. The hotspot address is read from the
 * registry and does not depend on any profile. The two Wi-Fi Direct methods share one publisher
 * field, so stopping acts on the publisher from the latest start.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Sytazo.Hotspot;
using Windows.Devices.WiFiDirect;
using Windows.Networking.Connectivity;
using Windows.Networking.NetworkOperators;
using Microsoft.Win32;

namespace Sytazo.Hotspot.Win10Hotspot;

internal class Win10HotspotHelperImpl : IWin10HotspotHelper
{
    /// <summary>
    /// Null until StartWifiDirectHotSpot runs; each start replaces it with a new publisher.
    /// </summary>
    private WiFiDirectAdvertisementPublisher _wifiDirectAdvertisementPublisher;

    [SupportedOSPlatform("windows10.0.10240.0")]
    private static async Task<ConnectionProfile> GetConnectionProfileAsync()
    {
        var connectionProfile = NetworkInformation.GetInternetConnectionProfile();
        // With no internet profile, the first of all known profiles is used; if that list is empty
        // the result stays null and callers do nothing.
        if (connectionProfile == null)
        {
            var connectionProfiles = await NetworkInformation.FindConnectionProfilesAsync(new ConnectionProfileFilter());
            connectionProfile = connectionProfiles.FirstOrDefault();  // 因为热点是无法正常联网的, 所以Windows并不认为其是InternetConnection
        }

        return connectionProfile;
    }

    public Task<bool> CheckIsSupported() => Win10HotspotHelper.CheckIsSupported();

    [SupportedOSPlatform("windows10.0.10240.0")]
    public async Task<HotspotStatus> GetHotSpotStatusAsync()
    {
        try
        {
            var connectionProfile = await GetConnectionProfileAsync();
            if (connectionProfile != null)
            {
                var networkOperatorTetheringManager = NetworkOperatorTetheringManager.CreateFromConnectionProfile(connectionProfile);
                // The cast converts the WinRT state by its numeric value, so HotspotStatus values
                // must line up with TetheringOperationalState.
                return (HotspotStatus)networkOperatorTetheringManager.TetheringOperationalState;
            }
        }
        catch (Exception ex)
        {
            HotspotLog.Warn("GetStatusAsync Failed:", ex);
        }

        // Reached when no profile exists or a call throws; this is the HotspotStatus member whose
        // value is 0.
        return default;
    }

    [SupportedOSPlatform("windows10.0.10240.0")]
    public async Task<(string ssid, string password)> GetHotSpotSSIDAndPasswordAsync()
    {
        try
        {
            var connectionProfile = await GetConnectionProfileAsync();
            if (connectionProfile != null)
            {
                var networkOperatorTetheringManager = NetworkOperatorTetheringManager.CreateFromConnectionProfile(connectionProfile);
                var accessPointConfiguration = networkOperatorTetheringManager.GetCurrentAccessPointConfiguration();
                return (accessPointConfiguration.Ssid, accessPointConfiguration.Passphrase);
            }
        }
        catch (Exception ex)
        {
            HotspotLog.Warn("GetStatusAsync Failed:", ex);
        }

        // Both elements are null when no profile exists or a call throws.
        return (null, null);
    }

    [SupportedOSPlatform("windows10.0.10240.0")]
    public Task<string?> GetHotSpotIPAsync()
    {
        // The registry read runs on the thread pool; the result is null when the key or the
        // ScopeAddress value is absent.
        return Task.Run(() =>
        {
            var value = Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SYSTEM\ControlSet001\Services\SharedAccess\Parameters", "ScopeAddress", null);

            return value?.ToString();
        });
    }

    [SupportedOSPlatform("windows10.0.10240.0")]
    public async Task<bool> StartHotSpotAsync()
    {
        try
        {
            var connectionProfile = await GetConnectionProfileAsync();
            if (connectionProfile != null)
            {
                var operationResult = await NetworkOperatorTetheringManager.CreateFromConnectionProfile(connectionProfile).StartTetheringAsync();

                // Any other status, for example a refusal by the system, is logged by name and
                // yields false.
                if (operationResult.Status == TetheringOperationStatus.Success)
                    return true;

                HotspotLog.Warn($"StartHotSpotAsync Failed: {operationResult.Status}");
            }
        }
        catch (Exception ex)
        {
            HotspotLog.Warn("StartHotSpotAsync Failed:", ex);
        }

        return false;
    }

    [SupportedOSPlatform("windows10.0.10240.0")]
    public async Task<bool> StopHotSpotAsync()
    {
        try
        {
            var connectionProfile = await GetConnectionProfileAsync();
            if (connectionProfile != null)
            {
                var operationResult = await NetworkOperatorTetheringManager.CreateFromConnectionProfile(connectionProfile).StopTetheringAsync();

                // Mirrors StartHotSpotAsync: a fresh manager is built, and only Success counts.
                if (operationResult.Status == TetheringOperationStatus.Success)
                    return true;

                HotspotLog.Warn($"StopHotSpotAsync Failed: {operationResult.Status}");
            }
        }
        catch (Exception ex)
        {
            HotspotLog.Warn("StopHotSpotAsync Failed:", ex);
        }

        return false;
    }

    [SupportedOSPlatform("windows10.0.10240.0")]
    public void StartWifiDirectHotSpot(string ssid, string password)
    {
        _wifiDirectAdvertisementPublisher = new WiFiDirectAdvertisementPublisher();
        // An autonomous group owner forms the group without a peer, and the legacy settings let
        // ordinary Wi-Fi clients join with this SSID and passphrase.
        _wifiDirectAdvertisementPublisher.Advertisement.IsAutonomousGroupOwnerEnabled = true;
        _wifiDirectAdvertisementPublisher.Advertisement.LegacySettings.IsEnabled = true;
        _wifiDirectAdvertisementPublisher.Advertisement.LegacySettings.Ssid = ssid;
        _wifiDirectAdvertisementPublisher.Advertisement.LegacySettings.Passphrase.Password = password;
        // All advertisement settings must be in place before Start begins advertising.
        _wifiDirectAdvertisementPublisher.Start();
    }

    [SupportedOSPlatform("windows")]
    public void StopWifiDirectHotSpot()
    {
        // The null-conditional makes a call before any start do nothing.
        _wifiDirectAdvertisementPublisher?.Stop();
    }

}
