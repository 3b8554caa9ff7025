// Stand-in for Sytazo.Storage.Standard.TimeSpanArray (the maker's storage library).
using System;
using System.Collections.Generic;

namespace Sytazo.Storage.Standard
{
    /// <summary>
    /// Stored list of time points.
    /// </summary>
    public class TimeSpanArray : List<TimeSpan>
    {
    }
}
