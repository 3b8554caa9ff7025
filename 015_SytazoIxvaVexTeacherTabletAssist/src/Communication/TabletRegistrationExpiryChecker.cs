/*
 * Deletes locally stored sign-on entries that have not been registered again recently. The
 * communication module calls Refresh after each successful register and Remove after each
 * successful unregister. A System.Timers.Timer calls CheckAndEvictExpired every 60 seconds; each
 * entry older than 150 seconds is taken out of the dictionary and deleted from the account
 * service. Entries only exist once Refresh has run, and Start must be called before any eviction
 * happens.
 */
using Sytazo.IO;
using Sytazo.IxvaVex.Foundation.Login.LoginBySso;
using Sytazo.IxvaVex.Foundation.Login.LoginModel;
using System.Collections.Concurrent;

namespace Sytazo.IxvaVex.TeacherTabletAssistant.Communication;

/// <summary>
/// 平板注册联登信息的过期检查器。
/// 公共模块没有过期机制，平板模块自维护：
/// 每次成功注册时记录时间戳，定时任务扫描并移除过期的注册记录。
/// </summary>
internal class TabletRegistrationExpiryChecker : IDisposable
{
    private const int CheckIntervalSeconds = 60;
    /// <summary>
    /// Checks run every 60 s, so eviction comes at the first tick after 150 s have passed.
    /// Refreshed at 0 s with ticks at 10, 70, 130, 190 s, the entry is 180 s old at the 190 s tick
    /// and is removed there.
    /// </summary>
    private const int ExpirySeconds = 150; // 注册后超过此时间未续期则认为过期

    private readonly AccountSsoService _accountSsoService;
    /// <summary>
    /// Elapsed runs on a thread-pool thread, so ticks can overlap with Refresh and Remove calls
    /// from the handlers. That is why the times are kept in a ConcurrentDictionary.
    /// </summary>
    private readonly System.Timers.Timer _timer = new();

    /// <summary>记录每个 AppId 最后一次注册/续期的时间</summary>
    private readonly ConcurrentDictionary<string, DateTime>
        _lastHeartbeatTimes = new();

    public TabletRegistrationExpiryChecker(AccountSsoService accountSsoService)
    {
        _accountSsoService = accountSsoService;
        _timer.AutoReset = true;
        // 60 × 1000 = 60000 ms, because Interval is in milliseconds. AutoReset true makes the
        // timer fire repeatedly.
        _timer.Interval = CheckIntervalSeconds * 1000;
        _timer.Elapsed += CheckAndEvictExpiredElapsed;
    }

    /// <summary>启动定时检查</summary>
    public void Start()
    {
        _timer.Start();
    }

    private void CheckAndEvictExpiredElapsed(object? sender, System.Timers.ElapsedEventArgs e)
    {
        CheckAndEvictExpired();
    }

    /// <summary>平板成功注册时调用，记录/刷新时间戳</summary>
    public void Refresh(string appId)
    {
        // Adds the appId or overwrites its time. UTC keeps the age calculation unaffected by local
        // clock changes.
        _lastHeartbeatTimes[appId] = DateTime.UtcNow;
    }

    /// <summary>平板取消注册时调用，移除记录</summary>
    public void Remove(string appId)
    {
        // Removing an unknown appId does nothing.
        _lastHeartbeatTimes.TryRemove(appId, out _);
    }

    private void CheckAndEvictExpired()
    {
        // 检查所有已记录的 AppId，找出过期的
        var now = DateTime.UtcNow;
        // Collects the expired keys into a list before removing any, so removal does not happen
        // while the dictionary is being enumerated.
        var expiredAppIds = _lastHeartbeatTimes
            .Where(kv => (now - kv.Value).TotalSeconds > ExpirySeconds)
            .Select(kv => kv.Key)
            .ToList();

        foreach (var appId in expiredAppIds)
        {
            try
            {
                Log.Info("[TeacherTablet] 平板注册的联登信息已过期，正在移除。AppId=" + appId);
                // The entry leaves the dictionary before the service delete is called. A later
                // Refresh for the same appId starts a fresh clock.
                _lastHeartbeatTimes.TryRemove(appId, out _);
                // 公共模块接口：DeleteUserAsync(SsoLoginType, appId)
                _accountSsoService.DeleteUserAsync(SsoLoginType.Local, appId);
            }
            catch (Exception ex)
            {
                Log.Warn("[TeacherTablet] 移除过期联登注册信息失败。AppId=" + appId, ex);
            }
        }
    }

    public void Dispose()
    {
        _timer?.Dispose();
    }
}
