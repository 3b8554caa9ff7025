/*
 * Runs each LogData through a fixed chain of filters and hands the result to an ILogReporter. The
 * chain is the built-in basic filter that stamps environment fields, then an optional caller
 * filter, then a post filter built from the stack-trace digest and description generators. The
 * constructor supplies default instances for any generators that are not given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Generators;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.DotNet.DataCollection
{
    /// <inheritdoc />
    public class RunningLogger : IRunningLogger
    {
        /// <inheritdoc />
        public ILogReporter Reporter { get; }

        /// <inheritdoc />
        /// <summary>
        /// 构建运行时日志对象
        /// </summary>
        /// <param name="reporter"></param>
        /// <param name="propertiesProvider"></param>
        public RunningLogger(ILogReporter reporter, IElasticSearchPropertiesProvider propertiesProvider)
            : this(reporter, propertiesProvider, null, null, null)
        {
        }

        /// <inheritdoc />
        public RunningLogger(ILogReporter reporter, IElasticSearchPropertiesProvider propertiesProvider,
            ILogDataFilter? logDataFilter = null, StackTraceDigestGenerator? stackTraceDigestGenerator = null,
            DescriptionGenerator? descriptionGenerator = null)
        {
            // The reporter and properties provider are required; the filter and both generators
            // may be null.
            Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));

            if (propertiesProvider == null)
            {
                throw new ArgumentNullException(nameof(propertiesProvider));
            }

            LogDataFilter = logDataFilter;
            BasicLogDataFilter = new BasicLogDataFilter(propertiesProvider);

            stackTraceDigestGenerator ??= new StackTraceDigestGenerator();
            descriptionGenerator ??= new DescriptionGenerator();

            PostLogDataFilter = new PostLogDataFilter(stackTraceDigestGenerator, descriptionGenerator);
        }

        public ILogDataFilter? LogDataFilter { get; }

        protected ILogDataFilter BasicLogDataFilter { get; }

        protected ILogDataFilter PostLogDataFilter { get; }

        /// <inheritdoc />
        public Task LogAsync(LogData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The reporter's Task<bool> is returned as a plain Task, so callers of this overload
            // cannot read the success flag.
            return Reporter.ReportLogAsync(FilterData(data));
        }

        /// <inheritdoc />
        public Task<bool> LogListAsync(IList<LogData> data)
        {
            // ToList runs every filter on every item before anything is sent; a null list makes
            // Select throw ArgumentNullException.
            return Reporter.ReportLogAsync(data.Select(LogDataFiltered).ToList());

            LogData LogDataFiltered(LogData d)
            {
                return FilterData(d);
            }
        }

        private LogData FilterData(LogData data)
        {
            // The order matters: the caller's filter sees the basic fields and may override them,
            // and the post filter always runs last on its output.
            data = BasicLogDataFilter.Filter(data);
            if (LogDataFilter != null)
            {
                data = LogDataFilter.Filter(data);
            }

            data = PostLogDataFilter.Filter(data);
            return data;
        }
    }
}
