using Sytazo.DotNet.DataCollection.Filter;
using Sytazo.DotNet.DataCollection.Model;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Foundation.EsDataCollection
{
    /// <summary>
    /// Adds what only the program knows: the signed-in user, and the additional info (which is not
    /// serialized itself) as lines after the message.
    /// </summary>
    internal class EsLogDataFilter : ILogDataFilter
    {
        public LogData Filter(LogData logData)
        {
            if (string.IsNullOrEmpty(logData.UserId) && SIA.Account is { IsAuth: true } account)
            {
                logData.UserId = account.UserId;
            }

            if (logData.AdditionInfo is { Count: > 0 })
            {
                logData.Message = $"{logData.Message}\r\n{logData.AdditionInfo.ToMessageString()}";
            }

            return logData;
        }
    }
}
