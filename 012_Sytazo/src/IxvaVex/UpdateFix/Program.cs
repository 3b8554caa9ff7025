using Sytazo.Configurations.Core;
using Sytazo.DotNet.SimpleEsReporter;
using Sytazo.IxvaVex.Api;
using Sytazo.IxvaVex.UpdateFix.Tasks;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.UpdateFix;

/// <summary>
/// Sia.UpdateFix.exe, installed beside IxvaVex.exe in the version folder:
/// no argument runs the task list, -Uninstall undoes it, -RollBack returns to the previous version.
/// </summary>
internal static class Program
{
    private const string ReportUrl = "https://report.example/grail/api/report/raw";
    private const string ReportAppId = "<update-fix-data-id>";

    private static int Main(string[] args)
    {
        // The program's ES report settings, when set, say where the reports go.
        var settings = ConfigurationFactory.FromFile(ConfigUtils.GetConfigFilePath());
        LogHelper.Reporter = new SimpleReporter(settings.GetValue("EsReport.Url") ?? ReportUrl, settings.GetValue("EsReport.DataId") ?? ReportAppId);
        var context = new Context(new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));
        LogHelper.Log($"Sia.UpdateFix Start. {string.Join(" ", args)} {context.AppCurrentVersionDirectory.FullName}");

        if (args.Contains("-RollBack", StringComparer.OrdinalIgnoreCase))
        {
            // Exits the process itself once the rollback succeeds.
            new RollBackTask().Run(context);
        }
        else
        {
            RunTasks(CreateTasks(), context, args.Contains("-Uninstall", StringComparer.OrdinalIgnoreCase));
        }

        LogHelper.Log("Sia.UpdateFix End.");
        return 0;
    }

    internal static IUpdateFixTask[] CreateTasks() => new IUpdateFixTask[]
    {
        new UninstallOldPptAssistantTask(),
        new ShortcutTask(),
        new VelsatecGuardTask(),
        new CleanRollBackFolderTask(),
    };

    /// <summary>
    /// Runs (or uninstalls) each task in order; a failing task is logged and the next one runs.
    /// </summary>
    internal static void RunTasks(IEnumerable<IUpdateFixTask> tasks, Context context, bool uninstall)
    {
        foreach (var task in tasks)
        {
            var name = task.GetType().Name;
            try
            {
                LogHelper.Log($"{name} {(uninstall ? "Uninstall" : "Run")}");
                if (uninstall)
                {
                    task.Uninstall(context);
                }
                else
                {
                    task.Run(context);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log($"{name} Failed", e.ToString());
            }
        }
    }
}
