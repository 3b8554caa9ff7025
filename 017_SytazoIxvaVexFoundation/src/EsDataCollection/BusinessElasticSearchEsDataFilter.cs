/*
 * Rewrites a log entry for business reporting. Filter sets Category to the name of
 * LogDataCategory.Analysis and sets Category1 and Category2 to the values given at construction.
 * It changes the passed LogData in place and returns that same object.
 */
using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Api.EsDataCollection;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    class BusinessElasticSearchEsDataFilter : ILogDataFilter
    {
        string Category1 { get; }

        string Category2 { get; }

        public BusinessElasticSearchEsDataFilter(string category1, string category2)
        {
            Category1 = category1;
            Category2 = category2;
        }

        public LogData Filter(LogData logData)
        {
            // 本次上报，只需要修改 Category 相关的值就行了，剩余的内容完全不会变
            // 粗暴点修改
            logData.Category = LogDataCategory.Analysis.ToString();
            logData.Category1 = Category1;
            logData.Category2 = Category2;
            return logData;
        }
    }
}
