using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Serialization;
using Sytazo.Net.Http;
using TorleBex;
using TorleBex.Utils;

namespace Sytazo.IxvaVex.Tests.TorleBex;

/// <summary>
/// Sends through <see cref="HttpServiceWithTwoWayAuthentication"/> to a one-request HTTPS server on 127.0.0.1 that
/// asks for the client certificate; all certificates are made here for the test run.
/// </summary>
public class HttpServiceWithTwoWayAuthenticationTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("torlebex-").FullName;
    private readonly X509Certificate2 _root = NewRoot();
    private readonly X509Certificate2 _client = NewCertificate("CN=Client", "1.3.6.1.5.5.7.3.2", null);

    public HttpServiceWithTwoWayAuthenticationTests()
    {
        CertificateManager.ClientCertificatePath = Path.Combine(_folder, "client.pfx");
        CertificateManager.ClientCertificatePassword = "test";
        CertificateManager.TrustedCertificatePath = Path.Combine(_folder, "root.cer");
        File.WriteAllBytes(CertificateManager.ClientCertificatePath, _client.Export(X509ContentType.Pfx, "test"));
        File.WriteAllBytes(CertificateManager.TrustedCertificatePath, _root.Export(X509ContentType.Cert));
    }

    [Fact]
    public async Task RequestCarriesClientCertificateCookiesAndHeadersToAServerOfTheTrustedRoot()
    {
        using var listener = Listen(out var host);
        string? request = null;
        X509Certificate? presented = null;
        var server = ServeOnceAsync(listener, NewCertificate("CN=127.0.0.1", "1.3.6.1.5.5.7.3.1", _root), (r, c) => (request, presented) = (r, c));
        using var service = new HttpServiceWithTwoWayAuthentication(new HttpServiceConfiguration
        {
            Host = host,
            Cookies = { ["sid"] = "abc" },
            Headers = { ["x-school"] = "42" },
        });

        var response = await service.SendAsync(new HttpJsonRequest<EchoResponse>(HttpMethod.Post, "api/echo", new { Page = 1 }));
        await server;

        Assert.True(response.IsSuccessBusiness, response.GetErrorInfo());
        Assert.Equal("ok", response.Message);
        Assert.Equal(_client.Thumbprint, new X509Certificate2(presented!).Thumbprint);
        Assert.Contains("POST /api/echo HTTP/1.1", request);
        Assert.Contains("Cookie: sid=abc", request);
        Assert.Contains("x-school: 42", request);
        Assert.EndsWith("{\"page\":1}", request);
    }

    [Fact]
    public async Task ServerOutsideTheTrustedRootIsRefused()
    {
        using var listener = Listen(out var host);
        using var otherRoot = NewRoot();
        var server = ServeOnceAsync(listener, NewCertificate("CN=127.0.0.1", "1.3.6.1.5.5.7.3.1", otherRoot), (_, _) => { });
        using var service = new HttpServiceWithTwoWayAuthentication(new HttpServiceConfiguration { Host = host });

        var response = await service.SendAsync(new HttpJsonRequest<EchoResponse>(HttpMethod.Get, "api/echo"));
        await server;

        Assert.False(response.IsSuccessBusiness);
        Assert.IsType<HttpRequestException>(response.Error);
    }

    [Fact]
    public async Task ServerOfTheTrustedRootNamedForAnotherHostIsRefused()
    {
        using var listener = Listen(out var host);
        var server = ServeOnceAsync(listener, NewCertificate("CN=other.example", "1.3.6.1.5.5.7.3.1", _root, "other.example"), (_, _) => { });
        using var service = new HttpServiceWithTwoWayAuthentication(new HttpServiceConfiguration { Host = host });

        var response = await service.SendAsync(new HttpJsonRequest<EchoResponse>(HttpMethod.Get, "api/echo"));
        await server;

        Assert.False(response.IsSuccessBusiness);
        Assert.IsType<HttpRequestException>(response.Error);
    }

    public void Dispose()
    {
        _root.Dispose();
        _client.Dispose();
        Directory.Delete(_folder, true);
    }

    private static TcpListener Listen(out Uri host)
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        host = new Uri($"https://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
        return listener;
    }

    /// <summary>
    /// Answers one request with {"code":0,"message":"ok"} and hands over the request text and the client's certificate.
    /// </summary>
    private static async Task ServeOnceAsync(TcpListener listener, X509Certificate2 certificate, Action<string, X509Certificate?> received)
    {
        using var tcp = await listener.AcceptTcpClientAsync();
        await using var ssl = new SslStream(tcp.GetStream());
        try
        {
            await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
            {
                ServerCertificate = certificate,
                ClientCertificateRequired = true,
                RemoteCertificateValidationCallback = (_, _, _, _) => true,
            });
        }
        catch (Exception e) when (e is AuthenticationException or IOException)
        {
            return;
        }

        var request = new MemoryStream();
        var buffer = new byte[4096];
        string text;
        do
        {
            var read = await ssl.ReadAsync(buffer);
            if (read == 0)
            {
                return;
            }

            request.Write(buffer, 0, read);
            text = Encoding.UTF8.GetString(request.ToArray());
        } while (text.IndexOf("\r\n\r\n", StringComparison.Ordinal) is var end && (end < 0 || request.Length < end + 4 + ContentLength(text)));

        received(text, ssl.RemoteCertificate);
        var body = "{\"code\":0,\"message\":\"ok\"}";
        await ssl.WriteAsync(Encoding.UTF8.GetBytes(
            $"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}"));
    }

    private static int ContentLength(string headers)
        => headers.Split("\r\n").FirstOrDefault(h => h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) is { } h
            ? int.Parse(h["Content-Length:".Length..]) : 0;

    private static X509Certificate2 NewRoot()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=Test Root", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
        return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
    }

    /// <summary>
    /// A certificate for the given purpose, issued by <paramref name="issuer"/> or self-signed when it is null.
    /// </summary>
    private static X509Certificate2 NewCertificate(string subject, string purpose, X509Certificate2? issuer, string? dnsName = null)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        if (dnsName is null)
        {
            names.AddIpAddress(IPAddress.Loopback);
        }
        else
        {
            names.AddDnsName(dnsName);
        }
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid(purpose) }, false));
        using var certificate = issuer is null
            ? request.CreateSelfSigned(DateTimeOffset.Now.AddHours(-1), DateTimeOffset.Now.AddHours(1))
            : request.Create(issuer, DateTimeOffset.Now.AddHours(-1), DateTimeOffset.Now.AddHours(1), RandomNumberGenerator.GetBytes(8)).CopyWithPrivateKey(key);
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    public class EchoResponse : RawDataHttpJsonResponseEx
    {
        [JsonPropertyName("code")]
        public override int ErrorCode { get; set; }

        [JsonPropertyName("message")]
        public override string Message { get; set; } = "";
    }
}
