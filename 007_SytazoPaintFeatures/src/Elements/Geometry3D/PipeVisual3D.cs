/*
 * Hosts a PipeBuilder mesh; GeometrySize is a plain stored value that nothing here reads.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Sytazo.Paint.Features.Elements.Geometry3D;

public class PipeVisual3D : GeometryVisual3D
{
    public override Size3D GeometrySize
    {
        get;
        set;
    }

    public PipeVisual3D()
    {
        GeometryBuilder = new PipeBuilder(this);
    }

    protected override GeometryVisual3D InnerDeepClone()
    {
        // Returns a fresh pipe; GeometrySize is not copied.
        return new PipeVisual3D();
    }
}
