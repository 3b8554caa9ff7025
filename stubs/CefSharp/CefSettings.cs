// Stand-in for CefSharp.CefSettings: the settings Chromium starts with.
using System.Collections.Generic;

namespace CefSharp
{
    public class CefSettings
    {
        public CommandLineArgDictionary CefCommandLineArgs { get; } = new();

        public string? BrowserSubprocessPath { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public string? LogFile { get; set; }

        public bool MultiThreadedMessageLoop { get; set; } = true;

        public bool ExternalMessagePump { get; set; }
    }

    /// <summary>
    /// Chromium switches; a switch given without a value is a plain flag.
    /// </summary>
    public class CommandLineArgDictionary : Dictionary<string, string>
    {
        public void Add(string name) => Add(name, string.Empty);
    }
}
