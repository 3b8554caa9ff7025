/*
 * Loads a client certificate and a trusted root certificate from the paths that CertificateManager
 * gives, then adds the client certificate to each handler and installs a callback that validates
 * the server certificate. When IsServerCertificateDisabled is set, the callback accepts any server
 * certificate. Otherwise it rejects a missing certificate, an unavailable one and a name mismatch.
 * It then accepts the certificate if either a chain built against the provided root, or the chain
 * the platform supplies, has no status beyond revocation-checking uncertainty. A failure while
 * loading is logged, and the handler keeps whatever was added before the failure but gets no
 * callback.
 */
using TorleBex.Utils;
using System.Net.Http.Json;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;

namespace TorleBex
{
    /// <summary>
    /// 通过双向认证访问HTTP服务
    /// </summary>
    public class HttpServiceWithTwoWayAuthentication : HttpServiceBase
    {
        public HttpServiceWithTwoWayAuthentication(HttpServiceConfiguration configuration) : base(configuration)
        {
        }

        protected override void SetCertificate(HttpClientHandler handler)
        {
            try
            {
                var cert = new X509Certificate2(CertificateManager.ClientCertificatePath, CertificateManager.ClientCertificatePassword);
                RecordCertificateInfo("客户端", cert);
                handler.ClientCertificates.Add(cert);

                // Loaded without a password; it is used only as the trust anchor of the custom
                // chain.
                var providedRootCertificate = new X509Certificate2(CertificateManager.TrustedCertificatePath);
                RecordCertificateInfo("受信任", providedRootCertificate);

                handler.ServerCertificateCustomValidationCallback =
                    (sender, cert, chain, sslPolicyErrors) =>
                    {
                        // This is checked before any other test, so a null certificate also passes
                        // when the bypass is on.
                        if (Configuration.IsServerCertificateDisabled)
                        {
                            Log?.Info(new[] { "HttpService", "证书" }, $"证书验证：已禁用服务器证书认证，强制通过验证");
                            return true;
                        }

                        if (cert == null)
                        {
                            Log?.Error(new[] { "HttpService", "证书" }, $"证书错误：服务器证书，Requested URI: {sender.RequestUri}；服务器证书为空；");
                            return false;
                        }

                        // This is an equality test, so when other flags accompany this one it does
                        // not match and the later checks handle the case.
                        if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateNotAvailable)
                        {
                            Log?.Error(new[] { "HttpService", "证书" }, $"证书错误：服务器证书，Requested URI: {sender.RequestUri}；服务器证书不可用；");
                            return false;
                        }

                        // Other errors, such as RemoteCertificateChainErrors, are only logged
                        // here; the chain checks below decide the result.
                        if (sslPolicyErrors != SslPolicyErrors.None)
                        {
                            Log?.Info(new[] { "HttpService", "证书" }, $"证书状态异常，当前证书状态：{sslPolicyErrors}");
                        }

                        if (sslPolicyErrors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
                        {
                            Log?.Error(new[] { "HttpService", "证书" }, $"证书错误：服务器证书，Requested URI: {sender.RequestUri}；服务器证书名称不匹配；");
                            return false;
                        }

                        // The custom chain is tried first and the platform chain is the fallback,
                        // so failures on the custom chain are logged even when the platform chain
                        // then passes.
                        var customChain = GetCustomX509Chain(providedRootCertificate, cert);
                        return IsValid(customChain, true) || (chain != null && IsValid(chain, false));
                    };
            }
            catch (Exception e)
            {
                Log?.Error(new[] { "HttpService", "证书" }, $"初始化证书信息出现异常 {e}");
            }
        }

        protected X509Chain GetCustomX509Chain(X509Certificate2 rootCertificate, X509Certificate2 cert)
        {
            // CustomRootTrust makes the provided root the only trust anchor; the result of Build
            // is ignored, and IsValid reads ChainStatus instead.
            var customChain = new X509Chain
            {
                // 使用自定义根证书对服务器证书进行验证
                ChainPolicy =
                {
                    TrustMode = X509ChainTrustMode.CustomRootTrust,
                    CustomTrustStore = { rootCertificate },
                },
            };
            customChain.Build(cert);
            return customChain;
        }

        private bool IsValid(X509Chain chain, bool isCustomChain)
        {
            // The chain is valid when no status is left after removing the two revocation flags:
            // an empty status passes, [RevocationStatusUnknown] passes, and
            // [RevocationStatusUnknown, UntrustedRoot] fails.
            if (!chain.ChainStatus.Select(x => x.Status).ToList().Except(new[]
                {
                    X509ChainStatusFlags.OfflineRevocation,
                    X509ChainStatusFlags.RevocationStatusUnknown,
                }).Any())
            {
                return true;
            }

            // Every status is logged, including any revocation ones that were tolerated above.
            foreach (var chainStatus in chain.ChainStatus)
            {
                var prefix = isCustomChain ? "通过自定义根证书验证" : "通过系统中受信任证书验证";
                Log?.Error(new[] { "HttpService", "证书" }, $"证书错误：服务器证书, {prefix}服务器证书失败{chainStatus.Status}：{chainStatus.StatusInformation} ");
            }

            return false;
        }

        private void RecordCertificateInfo(string name, X509Certificate2 cert)
            => Log?.Info(new[] { "HttpService", "证书" }, $"证书信息 - 加载{name}证书，Effective date: {cert.GetEffectiveDateString()}；Exp date: {cert.GetExpirationDateString()}；Issuer: {cert.Issuer}；Subject: {cert.Subject}");
    }
}
