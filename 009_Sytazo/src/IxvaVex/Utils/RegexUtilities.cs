using System.Text.RegularExpressions;

namespace Sytazo.IxvaVex.Utils;

public static class RegexUtilities
{
    /// <summary>
    /// A mainland mobile number (11 digits from 13x to 19x), or a fixed line with its area code,
    /// as in 010-12345678 or 075512345678.
    /// </summary>
    public static bool IsValidPhoneNumber(string phoneNumber)
    {
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return false;
        }

        return Regex.IsMatch(phoneNumber, @"^(1[3-9]\d{9}|0\d{2,3}-?\d{7,8})$");
    }
}
