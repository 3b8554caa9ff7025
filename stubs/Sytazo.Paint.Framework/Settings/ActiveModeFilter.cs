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

        /// <summary>
        /// Filters of higher priority see the input first.
        /// </summary>
        public int Priority { get; private set; }

        protected void SetPriority(int priority) => Priority = priority;

        /// <summary>
        /// The filter's activation check from a check the settings hold (none: always).
        /// </summary>
        protected Predicate<ActiveModeFilter> ModetoFilterCanBeActivated(Func<Func<bool>?> canActivate) =>
            _ => canActivate()?.Invoke() ?? true;

        /// <summary>
        /// The mode the filter switched on.
        /// </summary>
        protected ActiveModeState ActiveModeController => new ActiveModeState(ActiveTargetMode);

        public sealed class ActiveModeState
        {
            public ActiveModeState(Mode? activeMode) => ActiveMode = activeMode;

            public Mode? ActiveMode { get; }
        }
    }
}
