/*
 * Registers the application's localization sources during startup and pins both the default and
 * the current culture to zh-CHS. The startup framework discovers it as a startup task. Its
 * attribute orders it before the CoreUI task, so UI code reading Lang finds these sources already
 * in place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using dotnetCampus.ApplicationStartupManager;
using dotnetCampus.Localizations;
using Sytazo.Windows.Localization;
using Sytazo.IxvaVex.Api.StartupTaskFramework;
using System.Globalization;

namespace Sytazo.IxvaVex
{
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// The only scheduling constraint declared here is running before CoreUI; that node name must
    /// match the critical node registered in Program.
    /// </summary>
    [StartupTask(BeforeTasks = "CoreUI")]
    public class CultureStartup : StartupTask
    {
        /// <summary>
        /// Static zh-CHS strings keyed by Lang ids; entries containing {0} are format templates,
        /// e.g. FailStatusCode is filled with the failing status code by the caller.
        /// </summary>
        private static readonly Dictionary<string, string> ZhChsLang = new()
        {
            ["Lang.App.Title"] = "IxvaVex",
            ["Lang.App.Company"] = "示例科技有限公司",
            ["Lang.App.Copyright"] = "© 2023 示例科技有限公司。保留所有权利。",
            ["Lang.App.DllException"] = "程序文件缺失或错误，请至官网重新下载安装\r\nhttps://www.product.example/",
            ["Lang.ConnectionWindow.Devices"] = "台设备",
            ["Lang.FeedbackWindow.ImageRestrict"] = "最多只能上传4张图片",
            ["Lang.FeedbackWindow.InvalidPhoneNumber"] = "请输入正确的联系电话",
            ["Lang.FeedbackWindow.NoCharacter"] = "请填写反馈内容",
            ["Lang.FeedbackWindow.NoPhoneNumber"] = "请填写联系电话",
            ["Lang.FeedbackWindow.SubmitFailed"] = "提交失败，请稍后重试",
            ["Lang.FeedbackWindow.SubmitSucceed"] = "提交成功，感谢您的反馈",
            ["Lang.ResponseException.CheckNetWorkAuthentication"] = "网络异常，请检查网络是否需要认证",
            ["Lang.ResponseException.FailStatusCode"] = "请求失败，错误码：{0}",
            ["Lang.ResponseException.DefaultMessage"] = "网络请求失败：{0}",
        };

        protected override Task RunAsync(StartupContext context)
        {
            // The generated C# source and the dictionary below are added as two separate sources;
            // the dictionary supplies strings only for the zh-CHS culture.
            Lang.Sources.Add(new CsharpLanguageSource());
            Lang.Sources.Add(new DictionaryLanguageSource
            {
                [new CultureInfo("zh-CHS")] = ZhChsLang
            });

            // Default and Current are both fixed to zh-CHS, so the operating system's UI culture
            // is not consulted here.
            Lang.Default = new CultureInfo("zh-CHS");
            Lang.Current = new CultureInfo("zh-CHS");

            return CompletedTask;
        }
    }
}
