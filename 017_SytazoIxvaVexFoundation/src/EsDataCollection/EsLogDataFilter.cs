using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Adds what only the program knows to every entry: the signed-in user.
    /// </summary>
    internal class EsLogDataFilter : ILogDataFilter
    {
        public LogData Filter(LogData logData)
        {
            if (string.IsNullOrEmpty(logData.UserId) && SIA.Account is { IsAuth: true } account)
            {
                logData.UserId = account.UserId;
            }

            return logData;
        }
    }
}
