// Stand-in for Sytazo.Diagnostics.Annotations.PublicAPIAttribute (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Annotations
{
    public sealed class PublicAPIAttribute : Attribute
    {
    }
}
