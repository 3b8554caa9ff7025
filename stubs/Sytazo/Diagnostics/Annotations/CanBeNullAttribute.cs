// Stand-in for Sytazo.Diagnostics.Annotations.CanBeNullAttribute (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Annotations
{
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
