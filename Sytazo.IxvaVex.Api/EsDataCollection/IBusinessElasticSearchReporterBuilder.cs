namespace Sytazo.IxvaVex.Api.EsDataCollection
{
    /// <summary>
    /// Builds reporters that share one running logger.
    /// </summary>
    public interface IBusinessElasticSearchReporterBuilder
    {
        IBusinessElasticSearchReporter Build(string category1, string category2);

        T Build<T>() where T : ElasticSearchReporter, new();
    }
}
