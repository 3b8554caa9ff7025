/*
 * Answers requests that arrive on the tablet-assistant pipe: protocol version, reading,
 * registering and removing locally stored single-sign-on accounts, and listing and launching
 * sidebar widgets. Initialize registers one handler for each request id with the dispatcher from
 * the global container. Each handler builds a response object and sends it back through
 * message.MakeResponse under the matching response id. The account handlers share one
 * AccountSsoService with a TabletRegistrationExpiryChecker. A successful register starts or renews
 * an entry's expiry clock, and a successful unregister drops it. Every handler wraps its work in
 * try/catch and answers failures with Code -1.
 */
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.Communication;
using Sytazo.IxvaVex.Api.Communication.Messages;
using Sytazo.IxvaVex.Foundation.Login.LoginBySso;
using Sytazo.IxvaVex.Foundation.Login.LoginModel;
using Sytazo.Udi.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sytazo.IxvaVex.TeacherTabletAssistant.Communication;

public class TabletCommunicationModule
{
    // ── 通信协议常量 ────────────────────────────────────────────────
    // 通信协议版本，当前为 1
    public const int CommunicationProtocolVersion = 1;

    // ─────────────────────────────────────────────────────────────────

    private bool _isInitialized;
    /// <summary>
    /// The same service instance is handed to the expiry checker, so entries the handlers save are
    /// the ones the checker later deletes.
    /// </summary>
    private readonly AccountSsoService _accountSsoService;

    private readonly TabletRegistrationExpiryChecker _expiryChecker;

    public TabletCommunicationModule(AccountSsoService accountSsoService)
    {
        _accountSsoService = accountSsoService;
        // The checker's timer is only configured here; it does not tick until Initialize calls
        // Start.
        _expiryChecker = new TabletRegistrationExpiryChecker(accountSsoService);
    }

    public void Initialize()
    {
        // A second call returns at once, so handlers are not registered twice and the timer is not
        // started again.
        if (_isInitialized)
        {
            return;
        }

        _isInitialized = true;
        // The timer starts before any handler exists, but its dictionary stays empty until the
        // first successful register, so early ticks remove nothing.
        _expiryChecker.Start();

        // 收到：协议版本请求
        RegisterHandler<object>(TabletMessageContentIDs.RequestProtocolVersion, OnRequestProtocolVersion);

        // 收到：PC获取平板打通的账号联登信息
        RegisterHandler<SsoLoginInfoRequestData>(TabletMessageContentIDs.RequestSsoLoginInfo, OnRequestSsoLoginInfo);
        // 收到：PC注册平板的账号联登信息
        RegisterHandler<RegisterSsoLoginRequestData>(TabletMessageContentIDs.RequestRegisterSsoLogin,
            OnRequestRegisterSsoLogin);
        // 收到：PC取消注册平板的账号联登信息
        RegisterHandler<UnregisterSsoLoginRequestData>(TabletMessageContentIDs.RequestUnregisterSsoLogin,
            OnRequestUnregisterSsoLogin);

        // 收到：侧边栏小工具列表请求
        RegisterHandler<object>(TabletMessageContentIDs.RequestWidgetList, OnRequestWidgetList);
        // 收到：启动指定小工具请求
        RegisterHandler<LaunchWidgetRequestData>(TabletMessageContentIDs.RequestLaunchWidget, OnRequestLaunchWidget);
    }

    /// <summary>
    /// Resolves the dispatcher from Container.Current on every call, so the container must be
    /// populated before Initialize runs. The class constraint on TBody lets handlers test Body
    /// against null.
    /// </summary>
    private static void RegisterHandler<TBody>(int id,
        Action<ICommunicationClient, Message<MessageContent<TBody>, TBody>> handler) where TBody : class
    {
        var dispatcher = Container.Current.Get<IMessageDispatcher>();
        dispatcher.RegisterMessageType(CommunicationTypes.TabletAssistantPipe, id, handler, false);
    }

    // ─────────── 各 handler ───────────

    private void OnRequestProtocolVersion(ICommunicationClient client,
        Message<MessageContent<object>, object> message)
    {
        var response = new TabletProtocolVersionResponseData
        {
            Protocol = CommunicationProtocolVersion
        };
        // The reply carries the constant version 1 under the response id that pairs with the
        // request id (1 → 2).
        client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
            TabletMessageContentIDs.ResponseProtocolVersion, response));
    }

    /// <summary>
    /// Because this is async void and nothing awaits it, all work sits inside the try so every
    /// exception is handled here.
    /// </summary>
    private async void OnRequestSsoLoginInfo(ICommunicationClient client,
        Message<MessageContent<SsoLoginInfoRequestData>, SsoLoginInfoRequestData> message)
    {
        try
        {
            Log.Info("[TeacherTablet] 接收到获取PC希沃账号联登信息的请求, 来源为：" + message.FromAppCode);
            // 从 AccountSsoService 读取本地注册的联登账号
            var usersResult = await _accountSsoService.GetUsersAsync(SsoLoginType.Local).ConfigureAwait(false);
            // Starts empty, so a null UsersData still produces a success reply with an empty data
            // array rather than an error.
            var userInfoList = new List<SsoUserInfoData>();
            if (usersResult.UsersData != null)
            {
                foreach (var user in usersResult.UsersData)
                {
                    // 从 AccountSsoService 读取该 AppId 的 token
                    string token = await _accountSsoService.GetTokenByAppIdAsync(user.AppId);
                    userInfoList.Add(new SsoUserInfoData
                    {
                        PtAppId = user.AppId,
                        PtSysIcoUrl = user.SysIcoUrl?.ToList() ?? new List<string>(),
                        PtNickname = user.Nickname,
                        PtUserName = user.UserName,
                        PtUserId = user.UserId,
                        PtPhotoUrl = user.PhotoUrl,
                        PtType = user.Type,
                        PtTimestamp = user.TimeStamp,
                        PtToken = token
                    });
                }
            }

            // Code is left at its default 0 on success; only the failure path sets it.
            var response = new SsoLoginInfoResponseData
            {
                Success = true,
                Message = "成功",
                Data = userInfoList
            };
            await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                TabletMessageContentIDs.ResponseSsoLoginInfo, response));
        }
        catch (Exception ex)
        {
            Log.Warn("[TeacherTablet] 获取SSO联登信息失败", ex);
            var error = new SsoLoginInfoResponseData
            {
                Success = false,
                Message = "获取联登信息失败",
                Code = -1
            };
            // The error reply is sent in its own try because the first failure may have been the
            // send itself. A second send failure is only logged.
            try
            {
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseSsoLoginInfo, error));
            }
            catch (Exception sendEx)
            {
                Log.Warn("[TeacherTablet] 发送获取SSO联登信息的失败响应失败", sendEx);
            }
        }
    }

    private async void OnRequestRegisterSsoLogin(ICommunicationClient client,
        Message<MessageContent<RegisterSsoLoginRequestData>, RegisterSsoLoginRequestData> message)
    {
        try
        {
            Log.Info("[TeacherTablet] 接收到向PC注册平板上的希沃账号联登信息的请求, 来源为：" + message.FromAppCode);
            var registerData = message.Body;
            // A missing body is answered with Code 1, which keeps it apart from 0 for success and
            // -1 for an exception.
            if (registerData == null)
            {
                var error = new SsoOperationResponseData
                {
                    Success = false,
                    Message = "请求参数为空",
                    Code = 1
                };
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseRegisterSsoLogin, error));
                return;
            }

            // 公共模块接口 SaveUserInfoToLocalSsoAsync(appId, icons, userId, token, nickName, userName, photoUrl)
            var result = await _accountSsoService.SaveUserInfoToLocalSsoAsync(
                    registerData.PtAppId, registerData.PtSysIcoUrl.ToList(), registerData.PtUserId,
                    registerData.PtToken, registerData.PtNickname,
                    registerData.PtUserName, registerData.PtPhotoUrl)
                .ConfigureAwait(false);

            // 公共模块无内置过期机制，由平板模块维护 last-heartbeat 过期检查
            if (result.Success)
            {
                // The expiry clock is set only after a successful save. Each later successful
                // register resets it, so the entry must be registered again within 150 seconds or
                // the checker deletes it.
                _expiryChecker.Refresh(registerData.PtAppId);
            }

            // On success the reply carries Code 0 and a fixed message. On failure it carries the
            // service's StatusCode cast to int and the service's own message.
            var response = new SsoOperationResponseData
            {
                Success = result.Success,
                Message = result.Success ? "操作成功" : result.Message,
                Code = result.Success ? 0 : (int)result.StatusCode
            };
            await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                TabletMessageContentIDs.ResponseRegisterSsoLogin, response));
        }
        catch (Exception ex)
        {
            Log.Warn("[TeacherTablet] 注册SSO联登信息失败", ex);
            var error = new SsoOperationResponseData
            {
                Success = false,
                Message = "注册联登信息失败",
                Code = -1
            };
            try
            {
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseRegisterSsoLogin, error));
            }
            catch (Exception sendEx)
            {
                Log.Warn("[TeacherTablet] 发送注册SSO联登信息的失败响应失败", sendEx);
            }
        }
    }

    private async void OnRequestUnregisterSsoLogin(ICommunicationClient client,
        Message<MessageContent<UnregisterSsoLoginRequestData>, UnregisterSsoLoginRequestData> message)
    {
        try
        {
            Log.Info("[TeacherTablet] 接收到向PC取消注册平板上的希沃账号联登信息的请求, 来源为：" + message.FromAppCode);
            var unregisterData = message.Body;
            // As in the register handler, a null body gets Code 1 and the method returns before
            // any deletion.
            if (unregisterData == null)
            {
                var error = new SsoOperationResponseData
                {
                    Success = false,
                    Message = "请求参数为空",
                    Code = 1
                };
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseUnregisterSsoLogin, error));
                return;
            }

            // 公共模块接口为 DeleteUserAsync
            var result = await _accountSsoService
                .DeleteUserAsync(SsoLoginType.Local, unregisterData.PtAppId)
                .ConfigureAwait(false);

            if (result.Success)
            {
                // The clock entry is dropped only when the delete succeeded. If the delete fails,
                // the entry stays and is still evicted once it expires.
                _expiryChecker.Remove(unregisterData.PtAppId);
            }

            var response = new SsoOperationResponseData
            {
                Success = result.Success,
                Message = result.Success ? "操作成功" : result.Message,
                Code = result.Success ? 0 : (int)result.StatusCode
            };
            await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                TabletMessageContentIDs.ResponseUnregisterSsoLogin, response));
        }
        catch (Exception ex)
        {
            Log.Warn("[TeacherTablet] 取消注册SSO联登信息失败", ex);
            var error = new SsoOperationResponseData
            {
                Success = false,
                Message = "取消注册联登信息失败",
                Code = -1
            };
            try
            {
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseUnregisterSsoLogin, error));
            }
            catch (Exception sendEx)
            {
                Log.Warn("[TeacherTablet] 发送取消注册SSO联登信息的失败响应失败", sendEx);
            }
        }
    }

    private async void OnRequestWidgetList(ICommunicationClient client,
        Message<MessageContent<object>, object> message)
    {
        try
        {
            Log.Info("[TeacherTablet] 接收到获取PC侧边栏小工具列表的请求, 来源为：" + message.FromAppCode);
            // UdiClient is resolved from the container on each request, not cached.
            var udiClient = Container.Current.Get<UdiClient>();
            var jsonResult = await udiClient.GetStringAsync("/v1/residentsidebar/miniapps/get");

            var widgetList = new List<WidgetInfoData>();
            // A null or empty reply yields a success response with an empty widget list.
            if (!string.IsNullOrEmpty(jsonResult))
            {
                // The text must be a top-level JSON array. An object or malformed text throws here
                // and the catch answers with Code -1.
                var jsonArray = JArray.Parse(jsonResult);
                foreach (var item in jsonArray)
                {
                    widgetList.Add(new WidgetInfoData
                    {
                        Id = item["id"]?.Value<string>() ?? "",
                        Name = item["name"]?.Value<string>() ?? ""
                    });
                }
            }

            var response = new WidgetListResponseData
            {
                Success = true,
                Code = 0,
                Message = "成功",
                Data = widgetList
            };
            await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                TabletMessageContentIDs.ResponseWidgetList, response));
        }
        catch (Exception ex)
        {
            Log.Warn("[TeacherTablet] 获取PC侧边栏小工具列表失败", ex);
            var error = new WidgetListResponseData
            {
                Success = false,
                Message = "获取PC侧边栏小工具列表失败",
                Code = -1
            };
            try
            {
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseWidgetList, error));
            }
            catch (Exception sendEx)
            {
                Log.Warn("[TeacherTablet] 发送获取PC侧边栏小工具列表的失败响应失败", sendEx);
            }
        }
    }

    private async void OnRequestLaunchWidget(ICommunicationClient client,
        Message<MessageContent<LaunchWidgetRequestData>, LaunchWidgetRequestData> message)
    {
        try
        {
            Log.Info("[TeacherTablet] 接收到启动PC侧边栏指定小工具的请求, 来源为：" + message.FromAppCode);
            var launchData = message.Body;
            // A null body or empty AppId gets Code 400, unlike the Code 1 that the account
            // handlers use for a null body.
            if (launchData == null || string.IsNullOrEmpty(launchData.AppId))
            {
                var error = new LaunchWidgetResponseData
                {
                    Success = false,
                    Code = 400,
                    Message = "请求参数无效，appId不能为空"
                };
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseLaunchWidget, error));
                return;
            }

            // 实现启动指定小工具的逻辑
            var udiClient = Container.Current.Get<UdiClient>();

            // 1.发送启动指定小工具的请求
            var requestBody = new JObject { ["id"] = launchData.AppId }.ToString(Formatting.None);
            // Whatever PostAsync returns is not inspected. The success reply goes out whenever
            // this call completes without throwing.
            await udiClient.PostAsync("/v1/residentsidebar/miniapps/open", requestBody);

            // 2. 构造并返回成功响应
            var response = new LaunchWidgetResponseData
            {
                Success = true,
                Code = 0,
                Message = "小工具启动成功",
                Data = new LaunchWidgetResultData { AppId = launchData.AppId }
            };
            await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                TabletMessageContentIDs.ResponseLaunchWidget, response));
        }
        catch (Exception ex)
        {
            Log.Warn("[TeacherTablet] 启动PC侧边栏指定小工具失败", ex);
            var error = new LaunchWidgetResponseData
            {
                Success = false,
                Message = "启动PC侧边栏指定小工具失败",
                Code = -1
            };
            try
            {
                await client.Send(message.MakeResponse(CommunicationTypes.TabletAssistantPipe,
                    TabletMessageContentIDs.ResponseLaunchWidget, error));
            }
            catch (Exception sendEx)
            {
                Log.Warn("[TeacherTablet] 发送启动PC侧边栏指定小工具的失败响应失败", sendEx);
            }
        }
    }
}

// ========== 平板侧接口数据类型 ==========
// 所有字段：[JsonProperty] 标注。

/// <summary>协议版本响应</summary>
internal class TabletProtocolVersionResponseData
{
    [JsonProperty("protocol")] public int Protocol { get; set; }
}

/// <summary>获取PC希沃账号联登信息的请求数据</summary>
internal class SsoLoginInfoRequestData
{
    [JsonProperty("pt_type")] public string PtType { get; set; } = "";
}

/// <summary>SSO联登用户信息</summary>
internal class SsoUserInfoData
{
    [JsonProperty("pt_appid")] public string PtAppId { get; set; } = "";
    /// <summary>
    /// Defaults to an empty list, so a register body that omits pt_sysicourl can still be converted
    /// with ToList.
    /// </summary>
    [JsonProperty("pt_sysicourl")] public IList<string> PtSysIcoUrl { get; set; } = new List<string>();
    [JsonProperty("pt_nickname")] public string PtNickname { get; set; } = "";
    [JsonProperty("pt_username")] public string PtUserName { get; set; } = "";
    [JsonProperty("pt_userid")] public string PtUserId { get; set; } = "";
    [JsonProperty("pt_photourl")] public string PtPhotoUrl { get; set; } = "";
    [JsonProperty("pt_type")] public string PtType { get; set; } = "";
    [JsonProperty("pt_token")] public string PtToken { get; set; } = "";
    /// <summary>
    /// Passed through from the stored user's TimeStamp, and stays 0 if the user has none.
    /// </summary>
    [JsonProperty("pt_timestamp")] public long PtTimestamp { get; set; }
}

/// <summary>获取PC希沃账号联登信息的响应</summary>
internal class SsoLoginInfoResponseData
{
    [JsonProperty("success")] public bool Success { get; set; }
    [JsonProperty("code")] public int Code { get; set; }
    /// <summary>
    /// Left null on error replies; success replies always set it, possibly to an empty list.
    /// </summary>
    [JsonProperty("data")] public IList<SsoUserInfoData>? Data { get; set; }
    [JsonProperty("message")] public string Message { get; set; } = "";
}

/// <summary>注册SSO联登信息的请求数据</summary>
internal class RegisterSsoLoginRequestData
{
    [JsonProperty("pt_appid")] public string PtAppId { get; set; } = "";
    [JsonProperty("pt_type")] public string PtType { get; set; } = "";
    [JsonProperty("pt_sysicourl")] public IList<string> PtSysIcoUrl { get; set; } = new List<string>();
    [JsonProperty("pt_userid")] public string PtUserId { get; set; } = "";
    [JsonProperty("pt_token")] public string PtToken { get; set; } = "";
    [JsonProperty("pt_nickname")] public string PtNickname { get; set; } = "";
    [JsonProperty("pt_username")] public string PtUserName { get; set; } = "";
    [JsonProperty("pt_photourl")] public string PtPhotoUrl { get; set; } = "";
    [JsonProperty("pt_timestamp")] public long PtTimestamp { get; set; }
}

/// <summary>注册 / 取消注册SSO联登信息的响应</summary>
internal class SsoOperationResponseData
{
    [JsonProperty("success")] public bool Success { get; set; }
    [JsonProperty("code")] public int Code { get; set; }
    [JsonProperty("message")] public string Message { get; set; } = "";
}

/// <summary>取消注册SSO联登信息的请求数据</summary>
internal class UnregisterSsoLoginRequestData
{
    [JsonProperty("pt_appid")] public string PtAppId { get; set; } = "";
    [JsonProperty("pt_type")] public string PtType { get; set; } = "";
}

/// <summary>小工具列表项</summary>
internal class WidgetInfoData
{
    [JsonProperty("id")] public string Id { get; set; } = "";
    [JsonProperty("name")] public string Name { get; set; } = "";
}

/// <summary>获取PC侧边栏小工具列表的响应</summary>
internal class WidgetListResponseData
{
    [JsonProperty("success")] public bool Success { get; set; }
    [JsonProperty("code")] public int Code { get; set; }
    [JsonProperty("data")] public IList<WidgetInfoData>? Data { get; set; }
    [JsonProperty("message")] public string Message { get; set; } = "";
}

/// <summary>启动指定小工具的请求数据</summary>
internal class LaunchWidgetRequestData
{
    /// <summary>
    /// This field is named in camelCase, while the account messages use pt_ snake-case names, so
    /// each group keeps its own wire naming.
    /// </summary>
    [JsonProperty("appId")] public string AppId { get; set; } = "";
}

/// <summary>启动结果</summary>
internal class LaunchWidgetResultData
{
    [JsonProperty("appId")] public string AppId { get; set; } = "";
}

/// <summary>启动指定小工具的响应</summary>
internal class LaunchWidgetResponseData
{
    [JsonProperty("success")] public bool Success { get; set; }
    [JsonProperty("code")] public int Code { get; set; }
    [JsonProperty("data")] public LaunchWidgetResultData? Data { get; set; }
    [JsonProperty("message")] public string Message { get; set; } = "";
}
