// Stand-in for Sytazo.Paint.Performance.MetricsPerformanceData (the maker's paint performance library).
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Performance
{
    /// <summary>
    /// One measurement: tag, action, lazily built detail and named metric values.
    /// </summary>
    public class MetricsPerformanceData
    {
        public MetricsPerformanceData(string tag, string? action, Func<string>? detailGenerator, IDictionary<string, long> metrics)
        {
            Tag = tag;
            Action = action;
            DetailGenerator = detailGenerator;
            Metrics = metrics;
        }

        public string Tag { get; }

        public string? Action { get; }

        public Func<string>? DetailGenerator { get; }

        public IDictionary<string, long> Metrics { get; }

        public override string ToString()
        {
            var metrics = string.Join(", ", System.Linq.Enumerable.Select(Metrics, x => $"{x.Key}={x.Value}"));
            return $"[{Tag}] {Action} {metrics} {DetailGenerator?.Invoke()}";
        }
    }
}
