using Sytazo.Composition;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.PptAssistant;
using Sytazo.IxvaVex.PptAssistant.Communication;
using Sytazo.IxvaVex.Tests.Communication;

namespace Sytazo.IxvaVex.Tests.PptAssistant;

/// <summary>
/// The phone's PPT remote control through 008's server and dispatcher, with no PowerPoint (off
/// Windows none is found).
/// </summary>
[Collection(CommunicationCollection.Name)]
public class PhoneProtocolTests
{
    // The handlers are registered once per process, as PptAssistantStartup does.
    private static readonly Lazy<bool> Registered = new(() =>
    {
        new AppCommunicationModule(Tracer.BuildLogTracer(nameof(PhoneProtocolTests))).Initialize();
        return true;
    });

    private readonly CommunicationProgram _program;

    public PhoneProtocolTests(CommunicationProgram program)
    {
        _program = program;
        _ = Registered.Value;
    }

    [Fact]
    public async Task TheProtocolVersionIsOneAndEnabledWithoutTheTeachingClient()
    {
        using var phone = await _program.ConnectPhoneAsync();

        var reply = await phone.RequestAsync(SubprotocolType.PptAssistant, (int)MessageType.PPT_REQUEST_PROTOCOL_VERSION,
            (int)MessageType.PPT_RESPONSE_PROTOCOL_VERSION, new { });

        Assert.Equal(SubprotocolType.PptAssistant, (int)reply["messageId"]!);
        var body = reply["content"]!["body"]!;
        Assert.Equal(1, (int)body["protocol"]!);
        Assert.False((bool)body["disable"]!);
    }

    [Fact]
    public async Task AGotoWithoutATargetPageIsRefusedWithCode2004()
    {
        using var phone = await _program.ConnectPhoneAsync();

        var reply = await phone.RequestAsync(SubprotocolType.PptAssistant, (int)MessageType.PPT_GOTO_SLIDE,
            (int)MessageType.PPT_RESPONSE_GOTO_SLIDE, null);

        var body = reply["content"]!["body"]!;
        Assert.Equal(2004, (int)body["code"]!);
        Assert.Equal(0, (int)body["currentPage"]!);
    }

    [Fact]
    public void TheBottomBarControlButtonTogglesTheConnectionWindowAndReportsOpening()
    {
        var program = Container.Current.Get<IConnectionWindowManager>();
        var window = new TestConnectionWindowManager();
        Container.Current.Set<IConnectionWindowManager>(() => window);
        try
        {
            PptAssistantEvents.RaiseChangeQrCodeControlWindowVisibilityEvent(this, EventArgs.Empty);
            Assert.Equal((1, 0), (window.Shown, window.Minimized));
            PptAssistantEvents.RaiseChangeQrCodeControlWindowVisibilityEvent(this, EventArgs.Empty);
            Assert.Equal((1, 1), (window.Shown, window.Minimized));
        }
        finally
        {
            Container.Current.Set(() => program);
        }

        Assert.Single(_program.Collection.Events, e => e.Id == EventIds.SIAStartPPTBottomRegion);
    }
}
