using System.Text.RegularExpressions;

namespace Sytazo.IxvaVex.Utils;

public static class RegexUtilities
{
    /// <summary>
    /// A mainland mobile number: 11 digits starting with 1.
    /// </summary>
    public static bool IsValidPhoneNumber(string? phone)
        => !string.IsNullOrEmpty(phone) && Regex.IsMatch(phone, @"^1\d{10}$");
}
