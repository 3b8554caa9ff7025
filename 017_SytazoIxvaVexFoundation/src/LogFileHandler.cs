/*
 * Packs the application's log folder into a zip file named with a timestamp. A copy of the config
 * file is added when that file exists. PackageLogFile first copies everything into a staging
 * folder under the temp path and then zips it. AttachLogFile packages and uploads the zip. It
 * never throws and adds a note to the returned text that holds either the upload result or the
 * failure message.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Sytazo.IO;
using Sytazo.IxvaVex.Api.SIA;
using Sytazo.IxvaVex.Foundation.Web.FileUpload;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Foundation;

/// <summary>
///  日志文件帮助类
/// </summary>
public static class LogFileHandler
{
    /// <summary>
    /// 压缩日志，并返回日志的全路径
    /// </summary>
    public static async Task<string> PackageLogFile(string outputZipFolderPath)
    {
        // Runs the copying and compression on a thread-pool thread, so the caller's thread is not
        // blocked.
        return await Task.Run(() =>
        {
            var sourceLogFolder =
                Path.Combine(SIA.Path.ApplicationDataFolder, "Log");

            // 用时间命名一个日志文件夹
            var zipFileName = $"SIA_LOG_[{DateTime.Now:yyyy-MM-dd.HHmmss.fff}]_[{System.Diagnostics.Process.GetCurrentProcess().Id}]";
            // The millisecond timestamp and the process id keep the staging folder and zip names
            // apart across repeated and concurrent runs.
            var tmpLogFolder = Path.Combine(Path.GetTempPath(), "sia_logs", zipFileName);
            Directory.CreateDirectory(tmpLogFolder);

            // The config file is copied before the logs. Its failures are only logged, so
            // packaging goes on without it.
            AttachFkvFile(tmpLogFolder);

            // 将日志文件夹的内容复制至tmpLogFolder
            Utils.Folder.Copy(new DirectoryInfo(sourceLogFolder), new DirectoryInfo(tmpLogFolder),
                DirectoryOverwriteStrategy.OverwriteIfNewer);
            Directory.CreateDirectory(outputZipFolderPath);
            var zipFilePath = Path.Combine(outputZipFolderPath, zipFileName + ".zip");
            // 对日志所在文件夹进行整体压缩
            ZipFile.CreateFromDirectory(tmpLogFolder, zipFilePath, CompressionLevel.Fastest, true, Encoding.UTF8);
            // The archive holds the staging folder as its top-level directory, because the
            // include-base-directory flag is true.
            return zipFilePath;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// 上传日志文件，上传后将返回地址在content中
    /// </summary>
    /// <param name="content">上传内容</param>
    public static async Task<string> AttachLogFile(string content)
    {
        try
        {
            // A line break is added first so the note starts on its own line. On success the note
            // carries resp.Data, and on failure it carries the message from the response or from
            // the exception.
            content += "\r\n";
            var logPath = await PackageLogFile(SIA.Path.GetTempFolder()).ConfigureAwait(false);
            var uploadProvider = new AttachmentFileUploadProvider(true);
            var resp = await uploadProvider.UploadFile(logPath);
            if (resp.Success)
            {
                content += "LogAttachmentFile: " + resp.Data + "\r\n";
            }
            else
            {
                content += "LogAttachmentFile upload fail: " + resp.Message + "\r\n";
            }
        }
        catch (Exception e)
        {
            content += "LogAttachmentFile upload fail: " + e.Message + "\r\n";
            Log.Error(e);
        }

        return content;
    }

    /// <summary>
    /// Copies the config file into the staging folder as config.fkv and overwrites any existing
    /// copy.
    /// </summary>
    private static void AttachFkvFile(string tmpLogFolder)
    {
        try
        {
            var fKvFile = GetFkvConfigFile();
            if (File.Exists(fKvFile))
            {
                var copyTo = Path.Combine(tmpLogFolder, "config.fkv");
                File.Copy(fKvFile, copyTo,true);
            }
        }
        catch (Exception e)
        {
            Log.Error("[PackageLogFile] 附加配置失败", e);
        }
    }

    /// <summary>
    ///  获取配置文件路径
    /// </summary>
    private static string GetFkvConfigFile()
    {
        // Builds the path from the roaming application data folder, then the company, the product
        // name, Data and Configs.fkv.
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            AppInfo.Company, AppInfo.ProductName, "Data", "Configs.fkv");
    }
}
