/*
 * Shared base for ink save records: the ink type tag, foreground color, thickness and stylus
 * points, each stored under the key named in its attribute.
 */
using Sytazo.Paint.Framework;
using Sytazo.Storage;
using Sytazo.Storage.Standard;

namespace Sytazo.Paint.Inks.Storage;

public abstract class InkSaveInfo : ElementSaveInfo
{
    [SaveInfoMember("InkType")]
    public string Type { get; set; }

    [SaveInfoMember("ForegroundColor")]
    public Color Foreground { get; set; }

    [SaveInfoMember("Thickness")]
    public double Thickness { get; set; }

    [SaveInfoMember("Points")]
    public StylusPointArray Points { get; set; }
    
    /// <summary>
    /// Gives code inside the assembly a method that sets the type tag, the same effect as the
    /// public setter.
    /// </summary>
    internal void SetType(string type)
    {
        Type = type;
    }
}
