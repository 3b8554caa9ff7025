using Sytazo.Configurations;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Where ES telemetry goes (section "EsReport"); blank values fall back to the defaults.
    /// </summary>
    internal class EsReportConfiguration : Configuration
    {
        internal const string DefaultUrl = "https://report.example/grail/api/report/raw";

        internal const string DefaultDataId = "IxvaVex";

        internal string Url => string.IsNullOrWhiteSpace(GetString(nameof(Url))) ? DefaultUrl : GetString(nameof(Url))!;

        internal string DataId => string.IsNullOrWhiteSpace(GetString(nameof(DataId))) ? DefaultDataId : GetString(nameof(DataId))!;
    }
}
