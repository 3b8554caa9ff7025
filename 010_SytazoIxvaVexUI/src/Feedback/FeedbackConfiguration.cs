using Sytazo.Configurations;

namespace Sytazo.IxvaVex.UI.Feedback;

/// <summary>
/// 反馈配置文件。
/// </summary>
internal class FeedbackConfiguration : Configuration
{
    /// <summary>
    /// Gets 反馈的二维码短链。
    /// </summary>
    internal string QrCodeShortLink
    {
        // Falls back to the built-in link when GetString returns null.
        get => GetString(nameof(QrCodeShortLink)) ?? "https://feedback.example/qr";
    }
}
