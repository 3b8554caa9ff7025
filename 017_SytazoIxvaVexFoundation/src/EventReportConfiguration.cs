using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Foundation
{
    /// <summary>
    /// Where event reports go (section "EventReport"); a blank value falls back to the default.
    /// </summary>
    internal class EventReportConfiguration : Configuration
    {
        internal const string DefaultUrl = "https://friday.example/api/v1/events";

        internal string Url => string.IsNullOrWhiteSpace(GetString(nameof(Url))) ? DefaultUrl : GetString(nameof(Url))!;
    }
}
