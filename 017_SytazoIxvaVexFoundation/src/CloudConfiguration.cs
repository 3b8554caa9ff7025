/*
 * Reads the edu, account and id host settings by property name and falls back to the built-in
 * default host whenever a setting is null, empty or only whitespace.
 */
using Sytazo.Configurations;
using System;

namespace Sytazo.IxvaVex.Foundation
{
    internal class CloudConfiguration : Configuration
    {
        internal string EduHost => Check(GetString(nameof(EduHost)), DefaultCloudConfigurationValue.EduHost);

        internal string AccountHost => Check(GetString(nameof(AccountHost)), DefaultCloudConfigurationValue.AccountHost);

        internal string IdHost => Check(GetString(nameof(IdHost)), DefaultCloudConfigurationValue.IdHost);

        private string Check(string value, string @default)
        {
            if (String.IsNullOrWhiteSpace(value)) return @default;

            return value;
        }
    }
}
