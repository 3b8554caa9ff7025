/*
 * Watches the Velsatec registry key and turns its change notifications into
 * PptServiceStatusChanged events; subscribers then ask PptServiceHelper again whether the service
 * may run.
 */
using System;
using System.Threading.Tasks;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Utils;
using Microsoft.Win32;

namespace Sytazo.IxvaVex.PptAssistant;

internal class PptServiceStatusMonitor : IPptServiceStatusMonitor
{
    public event EventHandler PptServiceStatusChanged;

    public bool IsPptServiceCanRun
    {
        get { return PptServiceHelper.IsPptServiceCanRun(); }
    }

    public async Task<bool> StartMonitor()
    {
        var (start, registryMonitor) = await RegistryMonitorStarter.StartMonitorRegistry(
            PptServiceHelper.VelsatecRegistry, RegistryHive.LocalMachine, RegistryView.Registry32);
        // The change handler is attached only when the monitor started and returned an instance;
        // otherwise no event is ever raised.
        if (start && registryMonitor != null)
        {
            registryMonitor.RegChanged += RegistryMonitorOnRegChanged;
        }

        return start;
    }

    private void RegistryMonitorOnRegChanged(object sender, EventArgs e)
    {
        PptServiceStatusChanged?.Invoke(this, EventArgs.Empty);
    }
}
