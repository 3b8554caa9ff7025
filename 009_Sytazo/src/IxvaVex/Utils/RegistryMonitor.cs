using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;

namespace Sytazo.IxvaVex.Utils
{
    /// <summary>
    /// Watches one registry key (and its subkeys) and raises <see cref="RegChanged"/> on every
    /// change, from a background thread, until disposed.
    /// </summary>
    public sealed class RegistryMonitor : IDisposable
    {
        private const int RegNotifyChangeName = 0x1;
        private const int RegNotifyChangeLastSet = 0x4;

        private readonly RegistryKey _key;
        private readonly AutoResetEvent _changed = new AutoResetEvent(false);
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);

        internal RegistryMonitor(RegistryKey key)
        {
            _key = key;
        }

        public event EventHandler? RegChanged;

        internal void Start()
        {
            var thread = new Thread(Watch) { IsBackground = true, Name = nameof(RegistryMonitor) };
            thread.Start();
        }

        private void Watch()
        {
            var waitHandles = new WaitHandle[] { _changed, _stop };
            while (true)
            {
                int result = RegNotifyChangeKeyValue(_key.Handle, true, RegNotifyChangeName | RegNotifyChangeLastSet,
                    _changed.SafeWaitHandle, true);
                if (result != 0 || WaitHandle.WaitAny(waitHandles) == 1)
                {
                    return;
                }

                RegChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            _stop.Set();
            _key.Dispose();
        }

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(SafeRegistryHandle hKey, bool watchSubtree, int notifyFilter,
            SafeWaitHandle hEvent, bool asynchronous);
    }
}
