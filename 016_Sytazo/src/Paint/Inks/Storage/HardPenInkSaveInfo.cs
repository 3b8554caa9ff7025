/*
 * Save record for hard pen strokes under the "Ink" contract. Each new instance tags Type as
 * "HardPenStroke" and adds the tip transform and the curve-fitting flag.
 */
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.Storage;

[SaveInfoContract("Ink")]
public class HardPenInkSaveInfo : InkSaveInfo
{
    public HardPenInkSaveInfo()
    {
        Type = "HardPenStroke";
    }

    [SaveInfoMember("StylusTipTransform")]
    public Matrix StylusTipTransform { get; set; }

    [SaveInfoMember("FitToCurve")]
    public bool FitToCurve { get; set; }
}
