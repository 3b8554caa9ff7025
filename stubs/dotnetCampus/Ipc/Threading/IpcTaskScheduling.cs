// Stand-in for dotnetCampus.Ipc: how incoming messages are handled.
namespace dotnetCampus.Ipc.Threading
{
    public enum IpcTaskScheduling
    {
        /// <summary>
        /// Messages from one peer are handled one at a time, in the order they arrive.
        /// </summary>
        LocalOneByOne,
    }
}
