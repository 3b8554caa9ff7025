using System.IO.Compression;
using ZipException = ICSharpCode.SharpZipLib.Zip.ZipException;
using Sytazo.IxvaVex.UpdateFix.Utils;

namespace Sytazo.IxvaVex.Tests.UpdateFix;

public class ZipHelperTests : IDisposable
{
    private readonly DirectoryInfo _dir = Directory.CreateTempSubdirectory("sia-zip-");

    public void Dispose() => _dir.Delete(true);

    [Fact]
    public void ExtractZipWritesEveryEntryOverExistingFiles()
    {
        var zip = NewZip();
        var target = Path.Combine(_dir.FullName, "out");
        Directory.CreateDirectory(Path.Combine(target, "sub"));
        File.WriteAllText(Path.Combine(target, "sub", "b.txt"), "old");

        ZipHelper.ExtractZip(zip, target, "");

        Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "a.txt")));
        Assert.Equal("beta", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
    }

    [Fact]
    public void TryExtractZipReportsACorruptEntry()
    {
        var zip = NewZip();
        var bytes = File.ReadAllBytes(zip);
        bytes[0] = 0; // the first entry's local header signature
        File.WriteAllBytes(zip, bytes);

        var ok = ZipHelper.TryExtractZip(zip, Path.Combine(_dir.FullName, "out"), "", out var exception);

        Assert.False(ok);
        var aggregate = Assert.IsType<AggregateException>(exception);
        Assert.IsType<ZipException>(Assert.Single(aggregate.InnerExceptions));
    }

    private string NewZip()
    {
        var source = _dir.CreateSubdirectory("src");
        File.WriteAllText(Path.Combine(source.FullName, "a.txt"), "alpha");
        source.CreateSubdirectory("sub");
        File.WriteAllText(Path.Combine(source.FullName, "sub", "b.txt"), "beta");
        var zip = Path.Combine(_dir.FullName, "pack.zip");
        ZipFile.CreateFromDirectory(source.FullName, zip);
        return zip;
    }
}
