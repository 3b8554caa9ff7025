using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Sytazo.IxvaVex.Foundation.Login.LoginModel;
using Newtonsoft.Json;

namespace Sytazo.IxvaVex.Foundation.Login.LoginBySso;

/// <summary>
/// 联登账号服务：账号保存在本机的一个 JSON 文件中。
/// </summary>
public class AccountSsoService
{
    private readonly string _storeFilePath;
    private readonly SemaphoreSlim _storeLock = new(1, 1);

    public AccountSsoService() : this(System.IO.Path.Combine(SIA.Path.ApplicationDataFolder, "LocalSsoUsers.json"))
    {
    }

    public AccountSsoService(string storeFilePath)
    {
        _storeFilePath = storeFilePath;
    }

    public async Task<SsoUsersResult> GetUsersAsync(SsoLoginType loginType)
    {
        var users = await ReadAsync().ConfigureAwait(false);
        return new SsoUsersResult { UsersData = users.Where(x => x.Type == loginType.ToString()).ToList() };
    }

    public async Task<string> GetTokenByAppIdAsync(string appId)
    {
        var users = await ReadAsync().ConfigureAwait(false);
        return users.FirstOrDefault(x => x.AppId == appId)?.Token ?? "";
    }

    public Task<SsoOperationResult> SaveUserInfoToLocalSsoAsync(string appId, List<string> icons, string userId,
        string token, string nickName, string userName, string photoUrl)
    {
        if (string.IsNullOrEmpty(appId))
        {
            return Task.FromResult(new SsoOperationResult { Message = "appId 不能为空", StatusCode = HttpStatusCode.BadRequest });
        }

        return UpdateAsync(users =>
        {
            users.RemoveAll(x => x.AppId == appId);
            users.Add(new SsoUserInfo
            {
                AppId = appId,
                SysIcoUrl = icons,
                UserId = userId,
                Token = token,
                Nickname = nickName,
                UserName = userName,
                PhotoUrl = photoUrl,
                Type = SsoLoginType.Local.ToString(),
                TimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            });
            return new SsoOperationResult { Success = true, StatusCode = HttpStatusCode.OK };
        });
    }

    public Task<SsoOperationResult> DeleteUserAsync(SsoLoginType loginType, string appId)
    {
        return UpdateAsync(users => users.RemoveAll(x => x.AppId == appId && x.Type == loginType.ToString()) > 0
            ? new SsoOperationResult { Success = true, StatusCode = HttpStatusCode.OK }
            : new SsoOperationResult { Message = "联登账号不存在", StatusCode = HttpStatusCode.NotFound });
    }

    private async Task<List<SsoUserInfo>> ReadAsync()
    {
        await _storeLock.WaitAsync().ConfigureAwait(false);
        try
        {
            return await ReadStoreAsync().ConfigureAwait(false);
        }
        finally
        {
            _storeLock.Release();
        }
    }

    private async Task<SsoOperationResult> UpdateAsync(Func<List<SsoUserInfo>, SsoOperationResult> update)
    {
        await _storeLock.WaitAsync().ConfigureAwait(false);
        try
        {
            var users = await ReadStoreAsync().ConfigureAwait(false);
            var result = update(users);
            if (result.Success)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_storeFilePath))!);
                await File.WriteAllTextAsync(_storeFilePath, JsonConvert.SerializeObject(users)).ConfigureAwait(false);
            }

            return result;
        }
        finally
        {
            _storeLock.Release();
        }
    }

    private async Task<List<SsoUserInfo>> ReadStoreAsync()
    {
        return File.Exists(_storeFilePath)
            ? JsonConvert.DeserializeObject<List<SsoUserInfo>>(await File.ReadAllTextAsync(_storeFilePath).ConfigureAwait(false)) ?? new()
            : new();
    }
}
