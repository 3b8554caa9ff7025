// Starts the cloud replacement: dotnet run -- [--port N]. Point the program at it through its
// configuration: Cloud.EduHost=<address>, EsReport.Url=<address>/grail/api/report/raw,
// EventReport.Url=<address>/api/v1/events. A stdin line "entitle <token>" enables the PC modules
// for that token.
using Sytazo.IxvaVex.Hosts.Cloud;

var port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 0;
using var host = new CloudHost(port);
host.Start();
Console.WriteLine($"Cloud host listening on {host.Address}");
Console.WriteLine($"  Cloud.EduHost={host.Address}");
Console.WriteLine($"  EsReport.Url={host.Address}/grail/api/report/raw");
Console.WriteLine($"  EventReport.Url={host.Address}/api/v1/events");
var exit = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    exit.Set();
};
_ = Task.Run(() =>
{
    while (Console.ReadLine() is { } line)
    {
        if (line.Split(' ', StringSplitOptions.RemoveEmptyEntries) is ["entitle", var token])
        {
            host.EntitledTokens.Add(token);
        }
    }
});
exit.Wait();
