// Stand-in for CefSharp.Wpf.HwndHost.ChromiumWebBrowser: a WPF control that renders nothing and
// runs no script; setting the page address counts as loading it.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace CefSharp.Wpf.HwndHost
{
    public class ChromiumWebBrowser : Control
    {
        private string? _address;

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

        public void RegisterJavascriptObject(string name, object value)
        {
        }

        public void ExecuteScriptAsync(string script)
        {
        }

        /// <summary>
        /// Runs <paramref name="script"/> and returns its result; with no page engine there is none.
        /// </summary>
        public Task<object?> EvaluateScriptAsync(string script) => Task.FromResult<object?>(null);

        protected virtual nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled) => 0;
    }
}
