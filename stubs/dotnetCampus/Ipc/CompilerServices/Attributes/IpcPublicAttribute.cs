// Stand-in for dotnetCampus.Ipc: marks an interface whose calls cross the pipe.
using System;

namespace dotnetCampus.Ipc.CompilerServices.Attributes
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class IpcPublicAttribute : Attribute
    {
        /// <summary>
        /// How long a call waits for the peer, in milliseconds; 0 waits without limit.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// A call that fails or times out returns the default value instead of throwing.
        /// </summary>
        public bool IgnoresIpcException { get; set; }
    }
}
