using System.Collections.Generic;
namespace ByteRTCWinCS
{
    public class LoginPlatformResponseWrapper : BaseResponseWrapper
    {
        public List<ushort> platforms;
    }
}
