// Stand-in for Sytazo.Storage.SaveInfoExtensionAttribute (the maker's storage library): a stored extension of another save-info.
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveInfoExtensionAttribute : Attribute
    {
        public SaveInfoExtensionAttribute(string name, Type extendedType)
        {
            Name = name;
            ExtendedType = extendedType;
        }

        public string Name { get; }

        public Type ExtendedType { get; }

        public string? Description { get; set; }
    }
}
