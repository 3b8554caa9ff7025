// Starts the cloud replacement: dotnet run -- [--port N]. Point the program at it through its
// configuration: Cloud.EduHost=<address>, EsReport.Url=<address>/grail/api/report/raw.
using Sytazo.IxvaVex.Hosts.Cloud;

var port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 0;
using var host = new CloudHost(port);
host.Start();
Console.WriteLine($"Cloud host listening on {host.Address}");
Console.WriteLine($"  Cloud.EduHost={host.Address}");
Console.WriteLine($"  EsReport.Url={host.Address}/grail/api/report/raw");
Console.WriteLine($"  events: {host.Address}/api/v1/events");
var exit = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    exit.Set();
};
exit.Wait();
