using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Sytazo.IO;
using Sytazo.IxvaVex.Foundation.Login.LoginModel;

namespace Sytazo.IxvaVex.Foundation.Login.LoginBySso
{
    /// <summary>
    /// The co-login accounts of this machine, kept as JSON in the program's data folder (one entry
    /// per app id).
    /// </summary>
    public class AccountSsoService
    {
        private static readonly SemaphoreSlim Lock = new(1, 1);

        private static string StoreFile => Path.Combine(SIA.Path.ApplicationDataFolder, "Sso", "LocalUsers.json");

        public async Task<SsoUsersResult> GetUsersAsync(SsoLoginType loginType)
            => new() { UsersData = await ReadAsync().ConfigureAwait(false) };

        public async Task<string> GetTokenByAppIdAsync(string appId)
            => (await ReadAsync().ConfigureAwait(false)).FirstOrDefault(u => u.AppId == appId)?.Token ?? string.Empty;

        public Task<SsoOperationResult> SaveUserInfoToLocalSsoAsync(string appId, List<string> icons, string userId, string token,
            string nickName, string userName, string photoUrl)
        {
            if (string.IsNullOrEmpty(appId))
            {
                return Task.FromResult(new SsoOperationResult(false, HttpStatusCode.BadRequest, "appId is empty"));
            }

            return UpdateAsync(users =>
            {
                users.RemoveAll(u => u.AppId == appId);
                users.Add(new SsoUserInfo
                {
                    AppId = appId,
                    SysIcoUrl = icons ?? new List<string>(),
                    UserId = userId,
                    Token = token,
                    Nickname = nickName,
                    UserName = userName,
                    PhotoUrl = photoUrl,
                    Type = SsoLoginType.Local.ToString(),
                    TimeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                });
                return true;
            });
        }

        public Task<SsoOperationResult> DeleteUserAsync(SsoLoginType loginType, string appId)
            => UpdateAsync(users => users.RemoveAll(u => u.AppId == appId) > 0);

        private static async Task<List<SsoUserInfo>> ReadAsync()
        {
            await Lock.WaitAsync().ConfigureAwait(false);
            try
            {
                return Load();
            }
            finally
            {
                Lock.Release();
            }
        }

        private static async Task<SsoOperationResult> UpdateAsync(Func<List<SsoUserInfo>, bool> update)
        {
            await Lock.WaitAsync().ConfigureAwait(false);
            try
            {
                var users = Load();
                if (!update(users))
                {
                    return new SsoOperationResult(false, HttpStatusCode.NotFound, "no such account");
                }

                Directory.CreateDirectory(Path.GetDirectoryName(StoreFile)!);
                await File.WriteAllTextAsync(StoreFile, JsonConvert.SerializeObject(users)).ConfigureAwait(false);
                return new SsoOperationResult(true, HttpStatusCode.OK, string.Empty);
            }
            catch (Exception ex)
            {
                Log.Error("[AccountSsoService] 保存联登账号失败", ex);
                return new SsoOperationResult(false, HttpStatusCode.InternalServerError, ex.Message);
            }
            finally
            {
                Lock.Release();
            }
        }

        private static List<SsoUserInfo> Load()
        {
            try
            {
                return File.Exists(StoreFile)
                    ? JsonConvert.DeserializeObject<List<SsoUserInfo>>(File.ReadAllText(StoreFile)) ?? new List<SsoUserInfo>()
                    : new List<SsoUserInfo>();
            }
            catch (Exception ex)
            {
                Log.Error("[AccountSsoService] 读取联登账号失败", ex);
                return new List<SsoUserInfo>();
            }
        }
    }
}
