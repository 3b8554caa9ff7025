using Sytazo.IxvaVex.Utils;

namespace Sytazo.IxvaVex.Tests.UI;

/// <summary>
/// The check the feedback form makes on the contact number before it submits.
/// </summary>
public class PhoneNumberTests
{
    [Theory]
    [InlineData("13812345678", true)]
    [InlineData("1381234567", false)]
    [InlineData(null, false)]
    public void FeedbackPhoneNumberCheck(string? phone, bool valid)
    {
        Assert.Equal(valid, RegexUtilities.IsValidPhoneNumber(phone));
    }
}
