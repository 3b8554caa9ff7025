// Stand-in for CefSharp.Wpf.HwndHost.ChromiumWebBrowser: a WPF control that renders nothing and
// runs no script. The page address, the scripts run in the page and the .NET objects bound for it
// stay observable, so a driver can play the page's part.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp.Wpf.HwndHost
{
    public class ChromiumWebBrowser : Control
    {
        private string? _address;

        /// <summary>
        /// The objects the page reaches by name.
        /// </summary>
        public Dictionary<string, object> JavascriptObjects { get; } = new();

        /// <summary>
        /// The page; setting it counts as loading it at once.
        /// </summary>
        public string? Address
        {
            get => _address;
            set
            {
                _address = value;
                LoadingFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler? LoadingFinished;

        /// <summary>
        /// Raised with every script run in the page.
        /// </summary>
        public event EventHandler<string>? ScriptExecuting;

        public void RegisterJavascriptObject(string name, object value) => JavascriptObjects[name] = value;

        public void ExecuteScriptAsync(string script) => ScriptExecuting?.Invoke(this, script);

        /// <summary>
        /// Runs <paramref name="script"/> and returns its result; with no page engine there is none.
        /// </summary>
        public Task<object?> EvaluateScriptAsync(string script)
        {
            ScriptExecuting?.Invoke(this, script);
            return Task.FromResult<object?>(null);
        }

        protected virtual nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled) => 0;
    }
}
