using Hosts.LocalAi;
using Sytazo.IxvaVex.Foundation.Web.PcModuleCheck;
using Sytazo.IxvaVex.PptAssistant.AI;
using Sytazo.IxvaVex.PptAssistant.NorvavanScreenPerception;
using Sytazo.IxvaVex.Tests.Foundation;
using TorleBex;
using TorleBex.Models;

namespace Sytazo.IxvaVex.Tests.PptAssistant;

/// <summary>
/// What decides whether content perception is offered: an activated CCS node on the local AI
/// service, or the school's licence on the cloud (through the PC module check's service).
/// </summary>
[Collection(FoundationCollection.Name)]
public class PerceptionGateTests
{
    private readonly FoundationFixture _fixture;

    public PerceptionGateTests(FoundationFixture fixture)
    {
        _fixture = fixture;
        fixture.PublishTestServices();
    }

    [Fact]
    public async Task ASchoolLicenceOrAFullSchoolAllowsPerceptionAndNoLicenceDoesNot()
    {
        _fixture.Host.SchoolAuth["gold-token"] = new { code = 1, hasAuth = true, expireTime = 1767225600000 };
        _fixture.Host.SchoolAuth["full-token"] = new { code = 2, hasAuth = false };

        var gold = await new SchoolAuthHelper().CheckIfSchoolHasAuth(new ModuleUsageService("gold-token"));
        var full = await new SchoolAuthHelper().CheckIfSchoolHasAuth(new ModuleUsageService("full-token"));
        var none = await new SchoolAuthHelper().CheckIfSchoolHasAuth(new ModuleUsageService("none-token"));

        Assert.Equal(new SchoolAuthResult(true, false), gold);
        Assert.Equal(new SchoolAuthResult(true, true), full);
        Assert.Equal(new SchoolAuthResult(false), none);
    }

    [Fact]
    public async Task AnAnsweredLicenceIsAskedOnceAndAFailedOneAgain()
    {
        _fixture.Host.SchoolAuth["cached-token"] = new { code = 1, hasAuth = true };
        var helper = new SchoolAuthHelper();
        var service = new ModuleUsageService("cached-token");
        var unreachable = new ModuleUsageService("cached-token") { Host = "http://127.0.0.1:1" };
        var failing = new SchoolAuthHelper();

        await helper.CheckIfSchoolHasAuth(service);
        await helper.CheckIfSchoolHasAuth(service);
        var failed = await failing.CheckIfSchoolHasAuth(unreachable);
        var retried = await failing.CheckIfSchoolHasAuth(service);

        Assert.Equal(2, _fixture.Host.RequestsTo("/api/v2/auth/mf/lms/ai-prepare-teaching/status").Count(r => r.Headers["token"] == "cached-token"));
        Assert.False(failed.HasAuth);
        Assert.True(retried.HasAuth);
    }

    [Fact]
    public async Task DiscoveryFindsTheCCSNodesOnWhichPerceptionIsActivated()
    {
        // CCSDiscoveryService talks to the local AI service at its default address.
        using var server = new LocalAiServer(new WebSocketContext().Uri.Port);
        await server.AddCCSAgentAsync(new CCSAgentInfo { Id = "ccs-1", Address = "127.0.0.1", Port = 9000 });
        using var discovery = new CCSDiscoveryService();

        var before = await discovery.DiscoverAsync();
        using (var service = new VelsatecAiService(new CCSDiscoveryServiceLogger()))
        {
            await service.ActivateService(new ActivateServiceRequestParams { AppId = "NorvavanScreenPerception", ServiceId = "NorvavanScreenPerception" }, CancellationToken.None);
        }

        var after = await discovery.DiscoverAsync();

        Assert.Empty(before);
        Assert.Equal("ccs-1", Assert.Single(after).CCSId);
    }
}
