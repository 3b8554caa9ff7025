/*
 * Runs an action once a WPF window is ready. If the window is already loaded, the action runs
 * immediately; otherwise it runs on the first ContentRendered. Setting the returned Stub's
 * IsEnabled to false cancels a deferred call.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace Sytazo.IxvaVex.WebRtcAssistant.Resize
{
    internal static class WindowHelper
    {
        public static Stub OnInitialized(this Window window, Action func)
        {
            var stub = new Stub();
            if (window.IsLoaded)
            {
                func();
            }
            else
            {
                EventHandler? refer = null;
                refer = (sender, e) =>
                {
                    // The handler unsubscribes itself, so it fires at most once.
                    window.ContentRendered -= refer;
                    if (stub.IsEnabled)
                        func();
                };
                window.ContentRendered += refer;
            }
            return stub;
        }
    }

    internal class Stub
    {
        public bool IsEnabled { get; set; } = true;
    }
}
