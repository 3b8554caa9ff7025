// Stand-in for Sytazo.Paint.Performance.PerformanceCollectorExtensions (the maker's paint performance library).
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Performance
{
    public static class PerformanceCollectorExtensions
    {
        /// <summary>
        /// Starts measuring an operation on elements; the detail names the element types.
        /// </summary>
        public static IContinuousProgressPerformanceCollector StartElementOperations(this IPerformanceCollector collector,
            string tag, string action, IEnumerable<Element> elements) =>
            collector.Start(tag, action, () => string.Join(",", elements.Select(x => x.GetType().Name)));
    }
}
