/*
 * Opens a URL or path in a browser from a background task, trying a fixed list of launch
 * strategies in order until one starts a process. The shell comes first, then the same text
 * prefixed with http, then the executable from the user's http association, then the generic http
 * handler. After those come several specific browsers, most located through registry ProgIds. Each
 * strategy catches and logs its own failures and returns false, so the loop moves on. A registry
 * lookup that finds nothing yields an empty path, which the launcher rejects before calling
 * Process.Start.
 */
using Sytazo.IO;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Utils;

public static class Explorer
{
    /// <summary>
    /// The order of this list is the fallback order; it is filled once in the static constructor
    /// and only read afterwards.
    /// </summary>
    private static readonly List<Func<string, bool>> _funcs;

    static Explorer()
    {
        _funcs = new List<Func<string, bool>>
        {
            TryOpenByShell,
            TryOpenByShellWithHttp,
            TryOpenByUserSettingExplore,
            TryOpenByDefaultExplore,
            TryOpenByEdge,
            TryOpenByChrome,
            TryOpenBy360Explore,
            TryOpenByIE
        };
    }

    /// <summary>
    /// Returns at once and gives the caller no result; a true from a strategy means only that
    /// Process.Start did not throw.
    /// </summary>
    public static void OpenLink(string sUrl)
    {
        Task.Run(() =>
        {
            try
            {
                foreach (var fun in _funcs)
                {
                    if (fun(sUrl))
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        });
    }

    private static bool TryOpenByShell(string url)
    {
        try
        {
            var processStartInfo = new ProcessStartInfo(url)
            {
                UseShellExecute = true,
            };
            Process.Start(processStartInfo);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error("TryOpenByShell Failed, url: " + url, ex);
            return false;
        }
    }

    /// <summary>
    /// Reached only when the plain shell call threw, so a bare host name without a scheme gets a
    /// second chance as an http URL.
    /// </summary>
    private static bool TryOpenByShellWithHttp(string url)
        => TryOpenByShell("http://" + url);

    private static bool TryOpenByDefaultExplore(string url)
        => TryOpenBySpecificExplore(GetDefaultExplorePath(), url);

    private static bool TryOpenByChrome(string url)
        => TryOpenBySpecificExplore(GetChromeExplorePath(), url);

    private static bool TryOpenByEdge(string url)
        => TryOpenBySpecificExplore(GetEdgeExplorePath(), url);

    private static bool TryOpenBy360Explore(string url)
        => TryOpenBySpecificExplore(Get360ExplorePath(), url);

    private static bool TryOpenByIE(string url)
        => TryOpenBySpecificExplore("IExplore.exe", url);

    private static bool TryOpenBySpecificExplore(string explorerPath, string url)
    {
        if (string.IsNullOrEmpty(explorerPath))
        {
            return false;
        }
        try
        {
            Process.Start(explorerPath, url);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error("TryOpenBySpecificExplore Failed, explorer: " + explorerPath + " url: " + url, ex);
            return false;
        }
    }

    private static bool TryOpenByUserSettingExplore(string url)
    {
        string userSettingExplore = GetUserSettingExplorePath();
        try
        {
            if (string.IsNullOrEmpty(userSettingExplore))
            {
                return false;
            }

            Process.Start(userSettingExplore, url);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error("TryOpenByUserSettingExplore Failed, explorer: " + userSettingExplore + " url: " + url, ex);
            return false;
        }
    }

    #region 获取浏览器路径

    private static string GetUserSettingExplorePath()
    {
        try
        {
            // UserChoice
            var userChoice = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice");
            var progId = userChoice?.GetValue("ProgId")?.ToString();
            if (!string.IsNullOrEmpty(progId))
            {
                // The default value of the open command usually starts with the quoted executable
                // path, and element 1 of a split on the double-quote character is the text between
                // the first two quotes. A command without quotes makes index 1 out of range, which
                // the catch logs and turns into an empty string.
                var browser = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command\")?.GetValue("")?.ToString().Split('"')[1] ?? string.Empty;
                return browser;
            }
        }
        catch (Exception ex)
        {
            Log.Error("GetUserSettingExplorePath Failed", ex);
        }
        return string.Empty;
    }

    private static string GetDefaultExplorePath()
    {
        return GetSpecificExplorePath("http");
    }

    private static string GetChromeExplorePath()
    {
        return GetSpecificExplorePath("ChromeHTML");
    }

    private static string GetEdgeExplorePath()
    {
        return GetSpecificExplorePath("MSEdgeHTM");
    }

    private static string Get360ExplorePath()
    {
        return GetSpecificExplorePath("360SeSES");
    }

    private static string GetSpecificExplorePath(string registryKey)
    {
        try
        {
            // Same extraction as for the user choice; a missing key or default value ends the
            // null-conditional chain and gives an empty string.
            var browser = Registry.ClassesRoot.OpenSubKey(registryKey + @"\shell\open\command\")?.GetValue("")?.ToString().Split('"')[1] ?? string.Empty;
            return browser;
        }
        catch (Exception ex)
        {
            Log.Error("Get " + registryKey + " ExplorePath Failed", ex);
        }

        return string.Empty;
    }

    #endregion
}
