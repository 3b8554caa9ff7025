using System.Collections.Generic;
namespace ByteRTCWinCS
{
    public class PullHisMessageResponseWrapper : BaseResponseWrapper
    {
        public List<IMMessageWrapper> messages;
    }
}
