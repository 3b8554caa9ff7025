// Stand-in for Sytazo.Storage.SaveInfoExtensionAttribute (the maker's storage library): a stored extension of another save-info.
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveInfoExtensionAttribute : Attribute
    {
        public SaveInfoExtensionAttribute(string name, Type extendedType)
        {
        }

        public string? Description { get; set; }
    }
}
