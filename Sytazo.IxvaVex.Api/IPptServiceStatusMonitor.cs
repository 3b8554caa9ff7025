using System;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// Whether the PPT assistant may run (it steps aside while the teaching client is installed),
    /// and when that changes.
    /// </summary>
    public interface IPptServiceStatusMonitor
    {
        event EventHandler PptServiceStatusChanged;

        bool IsPptServiceCanRun { get; }

        Task<bool> StartMonitor();
    }
}
