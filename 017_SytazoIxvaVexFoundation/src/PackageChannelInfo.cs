/*
 * Finds the package's distribution channel name from the distribution_tag field of
 * app-package.json. It reads the copy two directories above the startup path first and the copy in
 * the config folder as a backup. The lookup runs once under a lock, a blank result becomes
 * "Empty", and the name is cached in a lazily created singleton. The reason for each failed step
 * is appended to a StringBuilder.
 */
using System;
using System.IO;
using System.Text;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.SIA;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
///  获取包所属的通道信息（通道名）
/// </summary>
internal class PackageChannelInfo
{
    /// <summary>
    /// Declared volatile so that the double-checked lock in Instance hands a fully built object to
    /// other threads.
    /// </summary>
    private static volatile PackageChannelInfo _packageChannelInfo;
    /// <summary>
    /// Marker returned when the primary file cannot be used; it makes GetChannelName try the backup
    /// file.
    /// </summary>
    private readonly string _noChannelFile = "NoChannel";

    private static readonly object LockHelper = new object();
    private readonly string _channelNameTag = "distribution_tag";
    private const string ChannelConfigFileName = "app-package.json";
    private string _channelName;
    private bool _hasGotChannelName;
    private StringBuilder _whyChannelIsEmpty = new StringBuilder();

    public static PackageChannelInfo Instance
    {
        get
        {
            // The outer test skips the lock once the instance exists. The inner test stops two
            // threads that both passed the outer test from each creating an instance.
            if (_packageChannelInfo is null)
            {
                lock (LockHelper)
                {
                    // ReSharper disable once ConvertIfStatementToSwitchStatement，以免C#版本太低
                    if (_packageChannelInfo is null)
                    {
                        _packageChannelInfo = new PackageChannelInfo();
                    }
                }
            }

            return _packageChannelInfo;
        }
    }

    public static string Name => Instance.ChannelName;

    public string ChannelName
    {
        get
        {
            try
            {
                // The same static lock guards the one-time lookup, so concurrent readers wait and
                // all get the same name.
                lock (LockHelper)
                {
                    if (_hasGotChannelName)
                    {
                        return _channelName;
                    }

                    _channelName = GetChannelName();
                    if (string.IsNullOrWhiteSpace(_channelName))
                    {
                        _channelName = "Empty";
                    }

                    _hasGotChannelName = true;
                    return _channelName;
                }
            }
            catch (Exception e)
            {
                // A failure is not cached, so the next read runs the lookup again.
                Log.Error("Get Channel Name Error;", e);
                return "ChannelNameError";
            }
        }
    }

    private string GetChannelName()
    {
        var channelName = GetChannelNameFromStartupPath();
        // Falls back only when the primary lookup gave a blank name or the marker. If the backup
        // is blank too, the marker itself is returned, so the cached name can be "NoChannel"
        // instead of "Empty".
        if (string.IsNullOrWhiteSpace(channelName) || channelName == _noChannelFile)
        {
            var channelNameFromBackUp = GetChannelNameFromBackupFile();
            if (!string.IsNullOrWhiteSpace(channelNameFromBackUp))
            {
                return channelNameFromBackUp;
            }
        }

        return channelName;
    }

    private string GetChannelNameFromStartupPath()
    {
        // Goes up two directory levels, so a startup path of X\Y\Z yields X. GetDirectoryName
        // returns null at a root, and the null check covers that case.
        var mainPath = Path.GetDirectoryName(Path.GetDirectoryName(SIA.Path.ApplicationStartupPath))!;
        if (mainPath is null)
        {
            _whyChannelIsEmpty.AppendLine($"MainPath is Null; {SIA.Path.ApplicationStartupPath}");
            return _noChannelFile;
        }

        var channelConfigFilePath = Path.Combine(mainPath, ChannelConfigFileName);
        if (!File.Exists(channelConfigFilePath))
        {
            _whyChannelIsEmpty.AppendLine($"ConfigFile is not Exist; {channelConfigFilePath}");
            return _noChannelFile;
        }

        try
        {
            // Read and parse errors are logged and turned into the marker, so the backup file is
            // tried.
            return GetChannelNameFromFile(channelConfigFilePath);
        }
        catch (Exception e)
        {
            _whyChannelIsEmpty.AppendLine($"GetChannelNameFromFile Error; {e.Message}");
            Log.Error("Get Channel Info Error", e);
            return _noChannelFile;
        }
    }

    private string GetChannelNameFromBackupFile()
    {
        // The backup file sits in the config folder under the same file name. A missing file and a
        // read error both give null.
        var backupConfigFilePath = Path.Combine(SIA.Path.GetConfigFilePath(), ChannelConfigFileName);
        string channelName;
        if (File.Exists(backupConfigFilePath))
        {
            try
            {
                channelName = GetChannelNameFromFile(backupConfigFilePath);
            }
            catch (Exception e)
            {
                _whyChannelIsEmpty.AppendLine($"GetChannelNameFromBackupFile Error; {e.Message}");
                Log.Error("Get Channel Info Error In BackupConfigFilePath", e);
                channelName = null;
            }
        }
        else
        {
            _whyChannelIsEmpty.AppendLine($"BackupConfigFile Not Exist; {backupConfigFilePath}");
            return null;
        }

        return channelName;
    }

    private string GetChannelNameFromFile(string filePath)
    {
        using (var streamReader = File.OpenText(filePath))
        using (var jsonReader = new JsonTextReader(streamReader))
        {
            // The file must hold a JSON object at its root. Any other JSON kind makes the cast
            // throw, and both callers catch that exception.
            var jsonObject = (JObject) JToken.ReadFrom(jsonReader);
            if (jsonObject is null)
            {
                _whyChannelIsEmpty.AppendLine($"JsonObject is Null;");
                return null;
            }

            var channel = jsonObject[_channelNameTag];
            if (channel is null)
            {
                _whyChannelIsEmpty.AppendLine($"JsonObject Not Exist {_channelNameTag};");
                return null;
            }

            // A value that is not a string comes back as its JSON text, so the number 5 gives "5".
            return channel.ToString();
        }
    }
}
