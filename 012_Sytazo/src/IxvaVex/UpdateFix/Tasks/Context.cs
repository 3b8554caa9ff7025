namespace Sytazo.IxvaVex.UpdateFix.Tasks;

/// <summary>
/// The install the tasks work on: the version folder Sia.UpdateFix.exe runs from and the
/// IxvaVex.exe beside it.
/// </summary>
internal class Context
{
    private const string AppStartupFileName = "IxvaVex.exe";

    public static string ShortcutFileName { get; } = "示例课堂助手";

    public static string ProductDisplayName { get; } = "示例课堂助手";

    public Context(DirectoryInfo appCurrentVersionDirectory)
    {
        AppCurrentVersionDirectory = appCurrentVersionDirectory;
        AppStartupFile = new FileInfo(Path.Combine(appCurrentVersionDirectory.FullName, AppStartupFileName));
    }

    public DirectoryInfo AppCurrentVersionDirectory { get; }

    public FileInfo AppStartupFile { get; }
}
