// Runs the UDI hub stand-in until Ctrl+C or SIGTERM. Options: --client <pipe|socket>, --service <pipe|socket>, --token <key>,
// --widgets <file with a JSON array of {"id","name"}>. A stdin line "event <name> [data]" pushes an event.
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using Sytazo.IxvaVex.Hosts.UdiHub;

string? Option(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;

var defaults = new UdiHubServer();
await using var hub = new UdiHubServer
{
    ClientEndpoint = Option("--client") ?? defaults.ClientEndpoint,
    ServiceEndpoint = Option("--service") ?? defaults.ServiceEndpoint,
    Token = Option("--token"),
    Widgets = Option("--widgets") is { } file ? JArray.Parse(File.ReadAllText(file)) : new JArray(),
};
await hub.StartAsync();
Console.WriteLine($"UDI hub: clients on {hub.ClientEndpoint}, services on {hub.ServiceEndpoint}.");

var stop = new TaskCompletionSource();
using var onInterrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, _ => stop.TrySetResult());
using var onTerminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, _ => stop.TrySetResult());
_ = Task.Run(() =>
{
    while (Console.ReadLine() is { } line)
    {
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length >= 2 && parts[0] == "event")
        {
            hub.Publish(parts[1], parts.Length > 2 ? parts[2] : "");
        }
    }
});
await stop.Task;
