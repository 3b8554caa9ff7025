namespace TorleBex.Utils
{
    /// <summary>
    /// 双向认证使用的证书位置
    /// </summary>
    public static class CertificateManager
    {
        public static string ClientCertificatePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Certificates", "client.pfx");

        public static string? ClientCertificatePassword { get; set; }

        public static string TrustedCertificatePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Certificates", "root.cer");
    }
}
