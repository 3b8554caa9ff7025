namespace Sytazo.IxvaVex.Api.Communication
{
    /// <summary>
    /// The TCP servers phones connect to: an ephemeral port and a static one.
    /// </summary>
    public interface ISocketServerManager
    {
        int Port { get; }

        int StaticPort { get; }
    }
}
