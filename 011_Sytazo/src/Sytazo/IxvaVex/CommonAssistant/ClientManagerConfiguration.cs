/*
 * Supplies the heartbeat timeout in seconds, falling back to 30 when the setting is missing or not
 * positive.
 */
using Sytazo.Configurations;

namespace Sytazo.IxvaVex.CommonAssistant
{
    class ClientManagerConfiguration : Configuration
    {
        public int HeartBeatTimeout
        {
            get => GetInt32(nameof(HeartBeatTimeout)) is int value && value > 0 ? value : 30;
        }
    }
}
