/*
 * Built-in host constants that CloudConfiguration returns whenever a configured host value is
 * blank.
 */
namespace Sytazo.IxvaVex.Foundation
{
    internal class DefaultCloudConfigurationValue
    {
        internal const string EduHost = "https://edu.example";

        internal const string AccountHost = "https://account.example";

        internal const string IdHost = "https://id.example";
    }
}
