using System.Text;
using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Tests.Utils;

public class UtilsTests
{
    [Fact]
    public void Crc64MatchesTheJonesCheckValueAndChainsAcrossPieces()
    {
        var data = Encoding.ASCII.GetBytes("123456789");

        Assert.Equal(0xe9c6d914c4b8d9caUL, Crc64.Compute(data));
        Assert.Equal(Crc64.Compute(data), Crc64.Compute(data[4..], Crc64.Compute(data[..4])));
    }
}
