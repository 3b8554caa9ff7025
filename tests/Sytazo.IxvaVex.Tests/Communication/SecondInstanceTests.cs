using Sytazo.IxvaVex.Communication.Ipc.AppSingletonProviders;

namespace Sytazo.IxvaVex.Tests.Communication;

[Collection(CommunicationCollection.Name)]
public class SecondInstanceTests
{
    private readonly CommunicationProgram _program;

    public SecondInstanceTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task SecondInstanceActivatesTheFirstOverIpcWithItsArguments()
    {
        var shown = _program.ConnectionWindow.Shown;
        var reported = _program.Collection.Events.Count;

        // As Program does on a second launch: the running instance's IpcStartup serves the pipe.
        await AppSingletonManager.ActiveExistsInstanceAsync(new[] { "-File", "a.pptx" });
        await AppSingletonManager.ActiveExistsInstanceAsync(Array.Empty<string>());

        Assert.Equal(shown + 2, _program.ConnectionWindow.Shown);
        // Only the launch without arguments is a desktop start.
        Assert.Equal("SIA_Start_Desktop", Assert.Single(_program.Collection.Events.Skip(reported)).Id);
    }
}
