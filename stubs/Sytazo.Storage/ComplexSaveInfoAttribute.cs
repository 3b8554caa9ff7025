// Stand-in for Sytazo.Storage.ComplexSaveInfoAttribute (the maker's storage library).
using System;

namespace Sytazo.Storage
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ComplexSaveInfoAttribute : Attribute
    {
    }
}
