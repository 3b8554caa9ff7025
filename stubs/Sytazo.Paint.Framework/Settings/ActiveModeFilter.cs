// Stand-in for Sytazo.Paint.Framework.Settings.ActiveModeFilter (the maker's whiteboard framework).
using System;

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// A filter that switches its target mode on once input has lasted long enough.
    /// </summary>
    public abstract class ActiveModeFilter : Filter
    {
        public TimeSpan EnablingDurationFromInputStarting { get; set; }

        public Predicate<ActiveModeFilter>? OnCanBeActivated { get; set; }

        protected bool CanBeActivated() => OnCanBeActivated?.Invoke(this) ?? true;
    }
}
