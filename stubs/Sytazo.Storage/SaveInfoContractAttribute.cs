// Stand-in for Sytazo.Storage.SaveInfoContractAttribute (the maker's storage library): names a stored type.
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveInfoContractAttribute : Attribute
    {
        public SaveInfoContractAttribute(string name)
        {
        }

        public string? Description { get; set; }
    }
}
