using System.Collections.Concurrent;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Foundation.Login.LoginBySso;
using Sytazo.IxvaVex.Foundation.Login.LoginModel;
using Sytazo.IxvaVex.TeacherTabletAssistant.Communication;
using Sytazo.IxvaVex.Tests.Communication;

namespace Sytazo.IxvaVex.Tests.TeacherTablet;

[Collection(CommunicationCollection.Name)]
public class TabletProtocolTests
{
    private const int Pipe = CommunicationTypes.TabletAssistantPipe;
    private readonly CommunicationProgram _program;

    public TabletProtocolTests(CommunicationProgram program)
    {
        _program = program;
    }

    [Fact]
    public async Task TabletGetsTheProtocolVersion()
    {
        using var tablet = await _program.ConnectPhoneAsync("tablet");

        var reply = await tablet.RequestAsync(Pipe, 1, 2, null);

        Assert.Equal(Pipe, (int)reply["messageId"]!);
        Assert.Equal(1, (int)reply["content"]!["body"]!["protocol"]!);
    }

    [Fact]
    public async Task RegisteredSsoAccountIsListedWithItsTokenUntilUnregistered()
    {
        using var tablet = await _program.ConnectPhoneAsync("tablet");
        var account = new { pt_appid = "app-1", pt_type = "Local", pt_sysicourl = new[] { "http://icon" }, pt_userid = "user-1", pt_token = "token-1", pt_nickname = "张老师", pt_username = "zhang", pt_photourl = "http://photo" };

        var registered = await tablet.RequestAsync(Pipe, 102, 103, account);
        var listed = await tablet.RequestAsync(Pipe, 100, 101, new { pt_type = "Local" });
        var unregistered = await tablet.RequestAsync(Pipe, 104, 105, new { pt_appid = "app-1", pt_type = "Local" });
        var again = await tablet.RequestAsync(Pipe, 104, 105, new { pt_appid = "app-1", pt_type = "Local" });
        var empty = await tablet.RequestAsync(Pipe, 100, 101, new { pt_type = "Local" });

        Assert.True((bool)registered["content"]!["body"]!["success"]!);
        var user = (JObject)listed["content"]!["body"]!["data"]!.Single();
        Assert.Equal(("app-1", "token-1", "张老师", "http://icon"), ((string)user["pt_appid"]!, (string)user["pt_token"]!, (string)user["pt_nickname"]!, (string)user["pt_sysicourl"]![0]!));
        Assert.True((bool)unregistered["content"]!["body"]!["success"]!);
        Assert.False((bool)again["content"]!["body"]!["success"]!);
        Assert.Equal(404, (int)again["content"]!["body"]!["code"]!);
        Assert.Empty(empty["content"]!["body"]!["data"]!);
    }

    [Fact]
    public async Task RegistrationNotRefreshedWithinItsExpiryIsRemoved()
    {
        var service = new AccountSsoService(Path.Combine(_program.Folder, "expiry.json"));
        using var checker = new TabletRegistrationExpiryChecker(service);
        await service.SaveUserInfoToLocalSsoAsync("old", new List<string>(), "u", "t", "n", "n", "p");
        await service.SaveUserInfoToLocalSsoAsync("fresh", new List<string>(), "u", "t", "n", "n", "p");
        checker.Refresh("old");
        checker.Refresh("fresh");
        var times = (ConcurrentDictionary<string, DateTime>)typeof(TabletRegistrationExpiryChecker)
            .GetField("_lastHeartbeatTimes", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(checker)!;
        times["old"] = DateTime.UtcNow.AddSeconds(-151);

        // What the 60 s timer runs.
        typeof(TabletRegistrationExpiryChecker).GetMethod("CheckAndEvictExpired", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(checker, null);

        for (var start = DateTime.UtcNow; (await service.GetUsersAsync(SsoLoginType.Local)).UsersData!.Count() > 1; await Task.Delay(50))
        {
            Assert.True(DateTime.UtcNow - start < CommunicationProgram.Wait, "Not removed.");
        }

        Assert.Equal("fresh", (await service.GetUsersAsync(SsoLoginType.Local)).UsersData!.Single().AppId);
        Assert.Equal(new[] { "fresh" }, times.Keys);
    }

    [Fact]
    public async Task TabletListsTheSidebarWidgetsAndLaunchesOne()
    {
        _program.Hub.Widgets.Add(new JObject { ["id"] = "timer", ["name"] = "计时器" });
        using var tablet = await _program.ConnectPhoneAsync("tablet");

        var list = await tablet.RequestAsync(Pipe, 200, 201, null);
        var launched = await tablet.RequestAsync(Pipe, 202, 203, new { appId = "timer" });
        var refused = await tablet.RequestAsync(Pipe, 202, 203, new { appId = "" });

        var widget = list["content"]!["body"]!["data"]!.Single();
        Assert.Equal(("timer", "计时器"), ((string)widget["id"]!, (string)widget["name"]!));
        Assert.Equal("timer", (string)launched["content"]!["body"]!["data"]!["appId"]!);
        Assert.Contains("timer", _program.Hub.OpenedWidgets);
        Assert.Equal(400, (int)refused["content"]!["body"]!["code"]!);
    }
}
