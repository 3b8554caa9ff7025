// Stand-in for Sytazo.Diagnostics.Annotations.UsedImplicitlyAttribute (the maker's diagnostics library).
using System;

namespace Sytazo.Diagnostics.Annotations
{
    public sealed class UsedImplicitlyAttribute : Attribute
    {
    }
}
