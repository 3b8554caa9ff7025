using Sytazo.IxvaVex.Api.Communication;
using System;

namespace Sytazo.IxvaVex.CommonAssistant
{
    class QrcodeTokenProvider : IQrcodeTokenProvider
    {
        private short _token = NewToken();

        public event EventHandler? TokenRefreshed;

        public short GetCurrentToken()
        {
            return _token;
        }

        public void UpdateToken()
        {
            _token = NewToken();
            TokenRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private static short NewToken()
        {
            return (short)Random.Shared.Next(1, short.MaxValue);
        }
    }
}
