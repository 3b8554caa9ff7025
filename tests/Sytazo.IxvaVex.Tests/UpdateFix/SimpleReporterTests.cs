using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.DotNet.SimpleEsReporter;

namespace Sytazo.IxvaVex.Tests.UpdateFix;

public class SimpleReporterTests
{
    [Fact]
    public async Task ReportPostsAValidJsonArrayInAnyCulture()
    {
        var url = $"http://127.0.0.1:{FreePort()}/report/";
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        var received = ReceiveOne(listener);
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            await new SimpleReporter(url, "data-id").Report(new LogData
            {
                Message = "say \"hi\"\n",
                DoubleValue1 = 1.5,
                LongValue1 = -7
            });
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        var (dataId, body) = await received;
        Assert.Equal("data-id", dataId);
        using var json = JsonDocument.Parse(body);
        var record = Assert.Single(json.RootElement.EnumerateArray());
        Assert.Equal("SimpleEsReporter", record.GetProperty("category").GetString());
        Assert.Equal("say \"hi\"\n", record.GetProperty("message").GetString());
        Assert.Equal(1.5, record.GetProperty("double_value1").GetDouble());
        Assert.Equal(-7, record.GetProperty("long_value1").GetInt64());
        Assert.False(string.IsNullOrEmpty(record.GetProperty("date_time").GetString()));
    }

    [Fact]
    public async Task ReportRefusesACallerChosenCategory()
    {
        var reporter = new SimpleReporter("http://127.0.0.1:1/", "data-id");

        await Assert.ThrowsAsync<InvalidOperationException>(() => reporter.Report(new LogData { Category = "Mine" }));
    }

    private static async Task<(string? DataId, string Body)> ReceiveOne(HttpListener listener)
    {
        var context = await listener.GetContextAsync();
        using var reader = new StreamReader(context.Request.InputStream);
        var body = await reader.ReadToEndAsync();
        context.Response.Close();
        return (context.Request.Headers["X-Data-Id"], body);
    }

    private static int FreePort()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return port;
    }
}
