/*
 * Collects the reporter, the properties provider, an optional filter and optional generators, then
 * creates a RunningLogger from them. Each Config method stores its argument and returns the same
 * builder so calls can be chained. Passing null restores RunningLogger's default for that part.
 */
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Generators;

namespace Sytazo.DotNet.DataCollection
{
    /// <inheritdoc />
    public class RunningLoggerBuilder
    {
        private ILogReporter Reporter { get; }

        private IElasticSearchPropertiesProvider PropertiesProvider { get; }

        private ILogDataFilter? LogDataFilter { get; set; }

        private StackTraceDigestGenerator? StackTraceDigestGenerator { get; set; }

        private DescriptionGenerator? DescriptionGenerator { get; set; }

        /// <inheritdoc />
        public RunningLoggerBuilder(ILogReporter reporter, IElasticSearchPropertiesProvider propertiesProvider)
        {
            // Checked here so that a missing reporter or provider fails when the builder is
            // created, not later at Build.
            Reporter = reporter ?? throw new System.ArgumentNullException(nameof(reporter));
            PropertiesProvider = propertiesProvider ?? throw new System.ArgumentNullException(nameof(propertiesProvider));
        }

        public RunningLoggerBuilder ConfigLogDataFilter(ILogDataFilter? logDataFilter)
        {
            LogDataFilter = logDataFilter;
            return this;
        }

        public RunningLoggerBuilder ConfigStackTraceDigestGenerator(StackTraceDigestGenerator? digestGenerator)
        {
            StackTraceDigestGenerator = digestGenerator;
            return this;
        }

        public RunningLoggerBuilder ConfigStackDescriptionGenerator(DescriptionGenerator? digestGenerator)
        {
            DescriptionGenerator = digestGenerator;
            return this;
        }

        public IRunningLogger Build()
        {
            // Each call makes a new logger, and all of them share the same reporter and provider
            // instances.
            return new RunningLogger(Reporter, PropertiesProvider, LogDataFilter, StackTraceDigestGenerator,
                DescriptionGenerator);
        }
    }
}
