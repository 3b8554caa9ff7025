// Starts the local AI service replacement: LocalAiHost [port]. On the input, "agent <id> <address> <port>"
// adds a discovered CCS agent, "remove <id>" drops it; an empty line stops.
using Hosts.LocalAi;
using TorleBex;
using TorleBex.Models;

var port = args.Length > 0 ? int.Parse(args[0]) : new WebSocketContext().Uri.Port;
using var server = new LocalAiServer(port);
Console.WriteLine($"Local AI service listens on ws://127.0.0.1:{port}/.");
while (Console.ReadLine() is { Length: > 0 } line)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words is ["agent", var id, var address, var agentPort])
    {
        await server.AddCCSAgentAsync(new CCSAgentInfo { Id = id, Address = address, Port = int.Parse(agentPort) });
    }
    else if (words is ["remove", var removed])
    {
        await server.RemoveCCSAgentAsync(removed);
    }
}
