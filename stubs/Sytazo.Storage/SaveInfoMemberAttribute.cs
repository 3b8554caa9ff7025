// Stand-in for Sytazo.Storage.SaveInfoMemberAttribute (the maker's storage library): names a stored member.
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class SaveInfoMemberAttribute : Attribute
    {
        public SaveInfoMemberAttribute(string name)
        {
        }

        public string? Description { get; set; }

        public bool IsRuntime { get; set; }

        public object? DefaultValue { get; set; }

        public bool IsRequired { get; set; }

        public bool IsDeltaSupported { get; set; }
    }
}
