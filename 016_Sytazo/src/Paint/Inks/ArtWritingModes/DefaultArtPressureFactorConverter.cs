/*
 * Default stroke pressure converter: returns the input pressure unchanged and ignores the recent
 * points.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks.ArtWritingModes;

public class DefaultArtPressureFactorConverter : IArtInkStrokePressureFactorConverter
{
    public float ConvertPressureFactor(float originPressureFactor, IReadOnlyList<StylusPoint> recentPoints = null)
    {
        return originPressureFactor;
    }
}
