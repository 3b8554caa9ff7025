/*
 * Sends one log record to a configured URL as JSON. Report first calls FilterCheck, which mutates
 * the caller's object by forcing a fixed category and stamping the local time. It then posts a
 * one-element JSON array, with the app id in an X-Data-Id header.
 */
using System.Text;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.DotNet.SimpleEsReporter;

public class SimpleReporter
{
    public SimpleReporter(string url, string appId)
    {
        Url = url;
        AppId = appId;
    }

    public string Url { get; }
    public string AppId { get; }

    /// <summary>
    ///     Simple上报SE日志
    /// </summary>
    /// <param name="log"></param>
    /// <returns></returns>
    public async Task Report(LogDataBase log)
    {
        FilterCheck(log);
        using var client = new HttpClient();
        var content = "[ " + log.ToJson() + " ]";
        client.DefaultRequestHeaders.Add("X-Data-Id", AppId);
        var httpContent = new StringContent(content, Encoding.UTF8, "application/json");
        using var response = await client.PostAsync(Url, httpContent).ConfigureAwait(false);
    }

    private const string FixCategory = "SimpleEsReporter";

    private static void FilterCheck(LogDataBase log)
    {
        // Null, whitespace or the default category pass. Any category the caller set throws here,
        // before any request is made.
        if (!string.IsNullOrWhiteSpace(log.Category) && log.Category != LogDataBase.UnknownCategory)
            throw new InvalidOperationException("极简模式下，category 固定为 SimpleEsReporter; 不允许指定。");
        log.Category = FixCategory;
        // Local time with its UTC offset, formatted with invariant culture so the text does not
        // depend on the machine's locale.
        log.DateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzzz",
            System.Globalization.DateTimeFormatInfo.InvariantInfo);
    }
}
