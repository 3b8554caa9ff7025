using Sytazo.IxvaVex.UpdateFix;
using Sytazo.IxvaVex.UpdateFix.Tasks;

namespace Sytazo.IxvaVex.Tests.UpdateFix;

public class UpdateFixTaskTests : IDisposable
{
    private readonly DirectoryInfo _installDir = Directory.CreateTempSubdirectory("sia-install-");

    public void Dispose() => _installDir.Delete(true);

    [Fact]
    public void TaskListRemovesEmptyAndRollBackFoldersAndKeepsTheCurrentOne()
    {
        var current = NewFolder("IxvaVex_2.0", "IxvaVex.exe", "Sia.UpdateFix.exe");
        var previous = NewFolder("IxvaVex_1.9", "IxvaVex.exe");
        var empty = NewFolder("IxvaVex_1.8");
        var rolledBack = NewFolder("IxvaVex_2.1_RollBack_10-20-30", "IxvaVex.exe", Path.Combine("sub", "a.dll"));
        File.SetAttributes(Path.Combine(rolledBack.FullName, "IxvaVex.exe"), FileAttributes.ReadOnly);

        // Shortcuts and the old add-in's uninstaller use the registry and the common desktop: Windows only.
        var tasks = Sytazo.IxvaVex.UpdateFix.Program.CreateTasks().Where(t => t is not ShortcutTask and not UninstallOldPptAssistantTask);
        Sytazo.IxvaVex.UpdateFix.Program.RunTasks(tasks, new Context(current), uninstall: false);

        Assert.True(current.Exists);
        Assert.True(File.Exists(Path.Combine(current.FullName, "IxvaVex.exe")));
        Assert.True(Directory.Exists(previous.FullName));
        Assert.False(Directory.Exists(empty.FullName));
        Assert.False(Directory.Exists(rolledBack.FullName));
    }

    private DirectoryInfo NewFolder(string name, params string[] files)
    {
        var dir = _installDir.CreateSubdirectory(name);
        foreach (var file in files)
        {
            var path = Path.Combine(dir.FullName, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, file);
        }
        return dir;
    }
}
