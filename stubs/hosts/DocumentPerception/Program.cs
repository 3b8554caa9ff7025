// Starts the document-perception replacement: DocumentPerceptionHost [pipeName]; "restart <documentId>" on
// the input asks the client to start that document over; an empty line stops.
using Hosts.DocumentPerception;
using Taldevan.DocumentPerception.Communication;

var pipeName = args.Length > 0 ? args[0] : IpcConstValues.PerceptionServerCommunicationPipeName;
using var server = new DocumentPerceptionServer(pipeName);
Console.WriteLine($"Document perception serves the pipe {pipeName}.");
while (Console.ReadLine() is { Length: > 0 } line)
{
    if (line.StartsWith("restart ", StringComparison.Ordinal))
    {
        await server.RestartAsync(line["restart ".Length..].Trim());
    }
}
