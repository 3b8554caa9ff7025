/*
 * Typed settings stored under their own property names. When a getter finds no value, it falls
 * back to a default: 60 for ImFpsLimit, Display for InkFitToCurve and true for
 * UseBezierInterpolation.
 */
using Sytazo.Configurations;
using Sytazo.Configurations.Converters;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotoShowsConfiguration : Configuration
    {
        public double ImFpsLimit
        {
            // The two limiters use 1/ImFpsLimit seconds as their interval, so 60 gives about 16.7
            // ms, and zero or below makes their construction throw.
            get => GetDouble(nameof(ImFpsLimit)).GetValueOrDefault(60d);
            set => SetValue(value, nameof(ImFpsLimit));
        }

        public ActionMoment InkFitToCurve
        {
            get => this.GetValue<ActionMoment>(nameof(InkFitToCurve)).GetValueOrDefault(ActionMoment.Display);
            set => this.SetValue(value, nameof(InkFitToCurve));
        }

        public bool UseBezierInterpolation
        {
            get => GetBoolean(nameof(UseBezierInterpolation)).GetValueOrDefault(true);
            set => SetValue(value, nameof(UseBezierInterpolation));
        }
    }
}
