/*
 * Decides when content visual perception can be used during a slide show, and owns the single
 * PerceptionManager that serves it. OnSlideShowBeginAsync checks device support off the UI thread,
 * runs the activation check that sets PerceptionAvailable and the school seat-limit flag, and then
 * calls TryInit. ShowPerceptionResultAsync handles the toolbar button: it prompts for login when
 * needed, retries TryInit, and then asks the manager to show results. TryInit replaces any
 * existing manager, and every manager is built on the one PerceptionClient created in the
 * constructor. After Dispose, OnSlideShowBeginAsync and TryInit return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.PptAssistant.NorvavanScreenPerception;
using Sytazo.Net;
using Sytazo.IxvaVex.PptAssistant.UI;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Sytazo.IxvaVex.Utils;
using Taldevan.DocumentPerception.Communication;
using Microsoft.Office.Interop.PowerPoint;
using TorleBex.Models;
using Sytazo.IxvaVex.PptAssistant.AI;
using Sytazo.IxvaVex.Foundation;
using Sytazo.Windows;
using Sytazo.Windows.Localization;
using Sytazo.IxvaVex.Foundation.BusinessApi;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// 拥有并管理内容视觉感知的整个生命周期：发现环境中的AI服务（CCS）、初始化感知管理器 <see cref="PerceptionManager"/>、
    /// 决策是否弹出登录窗口以及维护按钮状态 <see cref="MainViewModel.PerceptionAvailable"/>。
    /// 与页面无关，只依赖于PPT全局事件。
    /// </summary>
    internal sealed class PerceptionCoordinator : IDisposable
    {
        private const string PipeName = "Ppt_Assistant_Perception_Manager_IPC_Pipe";
        private const string Source = "PptService";
        private readonly NorvavanScreenPerception.SchoolAuthHelper _schoolAuthHelper = new SchoolAuthHelper();

        private readonly ILogTracer _log;
        private readonly MainViewModel _viewModel;
        private readonly PerceptionClient _client;

        private PerceptionManager? _perceptionManager;
        /// <summary>
        /// Caches the last discovery result; null and an empty list both count as not found.
        /// </summary>
        private IReadOnlyList<ActivationCCSInfo>? _ccsInfos;
        /// <summary>
        /// Set by IsActivatedAsync from the school check and read by TryInit and
        /// ShowPerceptionResultAsync; it stays false until a check finds the school full.
        /// </summary>
        private bool _schoolNumberOfPeopleLimit;
        private bool _disposed;

        public PerceptionCoordinator(ILogTracer log, MainViewModel viewModel)
        {
            _log = log;
            _viewModel = viewModel;
            // There is one client per coordinator, on a fixed pipe name and reporting the constant
            // source; it outlives each manager and is disposed only in Dispose.
            _client = new PerceptionClient(PipeName, () => Source);
        }

        /// <summary>
        /// 在幻灯片开始放映事件响应方法中异步检查能力可用性并参试初始化内容视觉感知管理器，必须在UI线程调用。
        /// </summary>
        public async Task OnSlideShowBeginAsync(Presentation presentation)
        {
            if (_disposed)
            {
                return;
            }

            // 判断是否支持
            bool isSupported = await Task.Run(NorvavanScreenPerceptionHelper.IsSupportDocumentPerception);
            // Support is checked through Task.Run so the UI thread is not blocked; when
            // unsupported, the method returns without touching PerceptionAvailable or the manager.
            if (!isSupported)
            {
                return;
            }

            if (await IsActivatedAsync())
            {
                _viewModel.PerceptionAvailable = true;
            }

            // TryInit runs whether or not activation succeeded, since it only needs a 64-bit
            // Windows 10+ system, no school limit and a signed-in account; a manager can therefore
            // exist while PerceptionAvailable was not set here.
            TryInit(presentation);
        }

        /// <summary>
        /// 响应用户对内容视觉感知（扳手）工具栏按钮的活动。必须在UI线程上调用。
        /// </summary>
        public async Task ShowPerceptionResultAsync(Point? relativePoint, Presentation? currentPresentation)
        {
            // 判断操作系统版本
            if (!OsVersion.IsWin10OrGreater())
            {
                SIA.Notification.ShowInfo(Lang.Get("Lang.NorvavanScreenPerception.CurrentOsNotSupported"));
                return;
            }

            if (!Environment.Is64BitOperatingSystem)
            {
                SIA.Notification.ShowInfo(Lang.Get("Lang.NorvavanScreenPerception.32BitOsNotSupported"));
                return;
            }
            
            // 判断当页学校人数是否已经满了
            if (_schoolNumberOfPeopleLimit)
            {
                SIA.Notification.ShowInfo(Lang.Get("Lang.NorvavanScreenPerception.ExceedNumberOfPeopleLimit"));
                return;
            }

            // Without sign-in, the login dialog is awaited; only a successful login with a known
            // presentation triggers TryInit, followed by a one-second wait.
            if (!SIA.Account.IsAuth)
            {
                await new LoginWindow().ShowDialogAsync();
                if (SIA.Account.IsAuth && currentPresentation != null)
                {
                    TryInit(currentPresentation);
                    // 有可能还未初始化完毕，以下代码短暂延时等待完毕，如果仍未完毕则本次人脸按钮无法使用
                    await Task.Delay(1000);
                }
            }

            // If TryInit never created a manager, the null-conditional call makes the button press
            // do nothing beyond any notice shown above.
            _perceptionManager?.ShowPerceptionResult(relativePoint);
        }

        /// <summary>
        /// Returns true at the first source that grants access: discovered activation info, then
        /// the account module flag, then the school check. It first tries SSO login when not signed
        /// in, so the later checks and TryInit can see an authenticated account.
        /// </summary>
        private async Task<bool> IsActivatedAsync()
        {
            // Cleared on every call so that a limit from an earlier check cannot block TryInit;
            // only the school check below can set it again.
            _schoolNumberOfPeopleLimit = false;
            if (!SIA.Account.IsAuth)
            {
                await SIA.Account.AutoLoginBySsoAsync();
            }

            // 以激活信息存在为激活的条件之一
            if (_ccsInfos?.Any() != true)
            {
                // Discovery runs only while no non-empty list is cached, and the discovery service
                // is disposed right after the await.
                using var discovery = new CCSDiscoveryService();
                _ccsInfos = await discovery.DiscoverAsync();
                if (_ccsInfos?.Any() == true)
                {
                    _log.Info("[NorvavanScreenPerception] 检测到激活信息，AI推荐已启用。");
                    return true;
                }
            }

            // The account checks run only when signed in, whether by the SSO attempt above or
            // earlier; otherwise the method returns false.
            if (SIA.Account.IsAuth)
            {
                var moduleUsageService = new Foundation.Web.PcModuleCheck.ModuleUsageService(SIA.Account.Token);
                // 1. 判断是否是授权金标用户
                var currentModules = await moduleUsageService.CheckPcModuleEnableAsync("norvavanScreenPerceptionEntrance");
                // A null link anywhere in this chain yields null, which is not treated as enabled.
                var isGoldUser = currentModules.EntryCollection?.NorvavanScreenPerceptionEntrance?.IsEnabled;
                if (isGoldUser == true)
                {
                    _log.Info("[NorvavanScreenPerception] 检测到账号具备内容感知权限，AI推荐已启用。");
                    return true;
                }

                // 2. 判断是否是金标用户
                // 登录状态下获取学校信息
                var (isGoldSchool, schoolNumberOfPeopleLimit) = await _schoolAuthHelper.CheckIfSchoolHasAuth(moduleUsageService);
                // The limit flag is stored even when isGoldSchool is false, so a full school
                // blocks TryInit and the button until the next check.
                _schoolNumberOfPeopleLimit = schoolNumberOfPeopleLimit;
                if (isGoldSchool)
                {
                    _log.Info("[NorvavanScreenPerception] 检测到金标用户，且学校具备内容感知权限，AI推荐已启用。");
                    return true;
                }
            }

            return false;
        }

        private void TryInit(Presentation presentation)
        {
            if (_disposed)
            {
                return;
            }

            if (!OsVersion.IsWin10OrGreater() || !Environment.Is64BitOperatingSystem)
            {
                _log.Info($"[NorvavanScreenPerception] 非Win10 或 非64位操作系统，文档识别不可用。Is64BitOperatingSystem：{Environment.Is64BitOperatingSystem}");
                return;
            }

            // 判断当页学校人数是否已经满了
            if (_schoolNumberOfPeopleLimit)
            {
                _log.Info("[NorvavanScreenPerception] 学校使用用户已满，文档识别不可用。");
                return;
            }

            if (!SIA.Account.IsAuth)
            {
                _log.Info("[NorvavanScreenPerception] 未登录，文档识别暂不初始化。");
                return;
            }

            // Any previous manager is disposed before the new one is created, so at most one
            // manager uses the shared client at a time.
            ReleaseManager();
            _perceptionManager = new PerceptionManager(_viewModel, presentation, _client);
        }

        private void ReleaseManager()
        {
            _perceptionManager?.Dispose();
            _perceptionManager = null;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            // _disposed is set before releasing, so repeated Dispose calls return early; the
            // manager is released before the client it was built on.
            _disposed = true;
            _log.IgnoreException(() =>
            {
                ReleaseManager();
                _client.Dispose();
            });
        }
    }
}
