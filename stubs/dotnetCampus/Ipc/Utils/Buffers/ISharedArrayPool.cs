// Stand-in for dotnetCampus.Ipc: the byte-array pool an endpoint may borrow buffers from.
namespace dotnetCampus.Ipc.Utils.Buffers
{
    public interface ISharedArrayPool
    {
    }
}
