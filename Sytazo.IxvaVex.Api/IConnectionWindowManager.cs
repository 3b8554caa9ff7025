using System;
using System.Threading.Tasks;

namespace Sytazo.IxvaVex.Api
{
    /// <summary>
    /// The window that shows the pairing QR code and the connected phones.
    /// </summary>
    public interface IConnectionWindowManager
    {
        event EventHandler? IsConnectionWindowShowingChanged;

        bool IsConnectionWindowShowing { get; }

        Task<bool> ShowConnectionWindow();

        Task<bool> CloseConnectionWindow();

        Task<bool> MinimizeConnectionWindow();
    }
}
