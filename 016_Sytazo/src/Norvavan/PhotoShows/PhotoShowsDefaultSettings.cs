/*
 * Holds the photo show's default ink: a fixed six-colour palette, a default colour taken from its
 * first entry, and a default thickness of 2. ClearAsync writes the colour and thickness back into
 * the board's ink settings.
 */
using Sytazo.Paint.Settings;
using System.Collections.Generic;
using Sytazo.Escort;
using Sytazo.Paint.Framework;
using System.Windows.Media;
using Sytazo.Paint.Framework.Shapes;

namespace Sytazo.Norvavan.PhotoShows
{
    class PhotoShowsDefaultSettings
    {
        public static IReadOnlyList<Color> InkColors { get; } = new[]
        {
            Color.FromRgb(255, 0, 0),
            Color.FromRgb(255, 237, 0),
            Color.FromRgb(0, 135, 255),
            Color.FromRgb(92, 184, 73),
            Color.FromRgb(0, 0, 0),
            Color.FromRgb(255, 255, 255),
        };

        public static Color InkColor => InkColors[0];

        public static double InkThickness { get; } = 2;
    }
}
